/*
 * Holds a finish price and two switches that other code reads through Instance, which Awake sets.
 */
using UnityEngine;

public class GamesController : MonoBehaviour
{
    public static GamesController Instance;

    public int finishPrice;
    public bool showFinishWindow;
    public bool tester;

    private void Awake()
    {
        Instance = this;
    }
}
