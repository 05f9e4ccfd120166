using UnityEngine;

namespace HyperCasual.Runner
{
    /// <summary>
    /// Game-wide access point: main is the scene's Game (its settings), data the player's coins and
    /// upgrade levels, audio the game sounds, played through AudioHandler.
    /// </summary>
    public class Game : MonoBehaviour
    {
        [System.Serializable]
        public class Data
        {
            // The coins are the wallet DataManager keeps.
            public int coins
            {
                get => DataManager.instance.money;
                set => DataManager.instance.AddMoney(value - DataManager.instance.money, false);
            }
            public int[] upgradesValue = new int[5];
        }

        public class Sounds
        {
            public void CoinPing(int index)
            {
                Play("CoinPing", index);
            }

            public void JellyMenu1(int index)
            {
                Play("JellyMenu1", index);
            }

            // Each index step raises the pitch by a tenth.
            private void Play(string clipKey, int index)
            {
                if (AudioHandler.instance)
                    AudioHandler.instance.PlayClip(clipKey, 1f, 1f + index * 0.1f);
            }
        }

        public static Game main;
        public static Data data = new Data();
        public static Sounds audio = new Sounds();

        public HyperCasual.Core.Settings settings;

        private void Awake()
        {
            main = this;
        }
    }
}
