using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class Stage
{
    [System.Serializable]
    public class Prison
    {
        public GameObject door;

        public void Open()
        {
            // The door slides up out of the way, then hides.
            door.transform.DOLocalMoveY(door.transform.localPosition.y + 3f, 0.5f).OnComplete(() => door.SetActive(false));
        }
    }

    public int targetScene;
    public Prison prison;
}
