/*
 * Holds editor-run capture settings for an animated model and offers a helper that copies a
 * RenderTexture into a new Texture2D.
 */
using UnityEngine;
using UnityEngine.Playables;

[ExecuteInEditMode]
public class CaptureTool : MonoBehaviour
{
    public Animator targetModel;
    public AnimationClip[] animations;
    public int fps;
    public RenderTexture renderTexture;
    public bool capture;

    private bool isCapturing;
    private bool isCapturingPostProccessRunning;

    public PlayableGraph graph;

    private Coroutine captureCoroutine;

    private string savePath;

    public static Texture2D RenderTextureToTexture2D(RenderTexture rTex)
    {
        Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.ARGB32, false);
        // ReadPixels looks at the active RenderTexture.
        RenderTexture.active = rTex;
        tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        // Apply uploads the read pixels; RenderTexture.active is left pointing at rTex, and the
        // caller owns the returned texture.
        tex.Apply();
        return tex;
    }
}
