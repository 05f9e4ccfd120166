using UnityEngine;

/// <summary>
/// Marks a key the tool picks up (ToolHandler's key search).
/// </summary>
public class KeyTarget : MonoBehaviour
{
}
