using UnityEngine;

/// <summary>
/// The customer's picture baked for the canvas background: the screenshot, its sprite, the rect
/// that gives its aspect, and the character captured.
/// </summary>
public class CaptureAndBakeCharacter : MonoBehaviour
{
    public Sprite captureSprite;
    public Texture2D screenShotBack;
    public RectTransform teller;
    public Character character;

    /// <summary>
    /// The captured character is not needed once its picture is baked.
    /// </summary>
    public void DestroyCharacter()
    {
        Destroy(character.gameObject);
        character = null;
    }
}
