using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The procedure's progress bar: a slider from 0 to 1 and the count of what remains.
/// </summary>
public class ProgressBarHandler : MonoBehaviour
{
    public Slider progressBar;
    public TextMeshProUGUI remainText;
    public float fillTime = 0.3f;

    public void ProgressProcedureBar(float progress)
    {
        progressBar.DOKill();
        progressBar.DOValue(progress, fillTime);
    }

    /// <summary>
    /// Shows progress out of total for the procedure whose mesh is given; instant skips the tween.
    /// </summary>
    public void SetProgressProcedureBar(Renderer procedureMesh, float progress, int total, bool instant)
    {
        if (instant)
        {
            progressBar.DOKill();
            progressBar.value = progress / total;
        }
        else
        {
            ProgressProcedureBar(progress / total);
        }
    }

    public void SetRemainProcedureBar(int remain)
    {
        remainText.text = remain.ToString();
    }
}
