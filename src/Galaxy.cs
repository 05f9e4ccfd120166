using UnityEngine;

/// <summary>
/// The salon environment; its zone controllers and resources sit on the same object.
/// </summary>
public class Galaxy : MonoBehaviour
{
    public static Galaxy _environment;

    private void Awake()
    {
        _environment = this;
    }
}
