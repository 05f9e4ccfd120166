using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the UI screens. Show activates the screen and raises onShow; Hide deactivates it.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public Action onShow;

    public virtual void Start()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        onShow?.Invoke();
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public IEnumerator WaitCoroutine(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
