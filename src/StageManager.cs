using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class StageManager : MonoBehaviour
{
    public StageManager.OutType outType;

    public List<Stage> stages;

    public Stage currentStage;

    public static StageManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void Initialize(int number, string banned)
    {
    }

    public void InstantiateStage(int number, string banned)
    {
        // banned is ignored. number must be a valid index into stages or the list throws.
        this.currentStage = this.stages[number];
        // LoadScene replaces all open scenes.
        SceneManager.LoadScene(this.stages[number].targetScene);
    }

    /// <summary>
    /// Not read in the code here.
    /// </summary>
    public enum OutType
    {
        Mix,
        Repeat
    }
}
