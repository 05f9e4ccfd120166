/*
 * An interactable finish tile that works only once: the first Interact hides the game module, sets
 * the finish price and the finish-window flag, records values through PlayerData and returns true,
 * and later calls return false.
 */
using UnityEngine;

public class Finish : MonoBehaviour, IInteractable
{
    private bool isDone;
    
    public bool Interact()
    {
        if (this.isDone)
        {
            return false;
        }
        this.isDone = true;
        UIManager.instance.ForceActionButtonInteractionInSeconds(4f);
        UIManager.instance.gameModule.Hide();
        GamesController.Instance.finishPrice = 4;
        PlayerData.ApplyNewValue("finishPrice", -1, "Finish tile money");
        GamesController.Instance.showFinishWindow = true;
        PlayerData.ApplyNewValue("phase", -1, "Phase step counter");
        if (GamesController.Instance.tester)
        {
            InfinityAudio.Play(SfxName.Victory);
        }
        return true;
    }
}
