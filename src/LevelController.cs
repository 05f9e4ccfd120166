using UnityEngine;

public class LevelController : MonoBehaviour
{
    public static LevelController Instance;

    public AudioSource music;
    public UIManager _UI;

    private void Awake()
    {
        Instance = this;
    }

    // The revive was declined or failed: the run is over and the level starts again.
    public void OnKillFromReviveExpired()
    {
        _UI.Restart(0f);
    }

    // The player got the revive: back on its feet, the run goes on.
    public void CloseRevive()
    {
        PlayerController player = LevelManager.instance.playerController;
        player.rigController.Reload();
        player.dead = false;
    }
}
