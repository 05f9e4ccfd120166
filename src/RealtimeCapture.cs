/*
 * Renders captureCamera once from a given pose into a temporary render texture, reads it into a
 * Texture2D, and returns a copy laid onto a texture cleared to transparent black. The camera stays
 * orthographic with size 2 and a solid clear color afterwards.
 */
using UnityEngine;

public class RealtimeCapture : MonoBehaviour
{
    public static RealtimeCapture instance;
    public Camera captureCamera;

    private void Awake()
    {
        instance = this;
    }

    public Texture2D CaptureTexture(Vector3 cameraPosition, Quaternion cameraRotation, int height = 512, int width = 512)
    {
        // The first constructor argument is the width, so height sets the texture's width and
        // width its height.
        RenderTexture rt = new RenderTexture(height, width, 24, RenderTextureFormat.ARGB32);

        Texture2D screenShot = new Texture2D(rt.height, rt.width, TextureFormat.ARGB32, false);

        captureCamera.targetTexture = rt;
        captureCamera.transform.position = cameraPosition;
        captureCamera.transform.rotation = cameraRotation;
        captureCamera.pixelRect = new Rect(0, 0, rt.height, rt.width);
        captureCamera.backgroundColor = new Color(0, 255, 0);
        captureCamera.clearFlags = CameraClearFlags.SolidColor;

        captureCamera.orthographic = true;
        captureCamera.orthographicSize = 2;

        captureCamera.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, rt.height, rt.width), 0, 0);

        // ReadPixels has already copied the pixels into screenShot, so rt can be freed before
        // Apply.
        Destroy(rt);
        captureCamera.targetTexture = null;
        RenderTexture.active = null;

        screenShot.Apply();

        int srcX = 0;
        int srcY = 0;
        int blockWidth = screenShot.height;
        int blockHeight = screenShot.width;

        Texture2D tempTexture = new Texture2D(screenShot.width, screenShot.height);

        Color fillColor = new Color(0, 0, 0, 0);
        Color[] fillPixels = new Color[screenShot.width * screenShot.height];

        for (int i = 0; i < fillPixels.Length; i++)
        {
            fillPixels[i] = fillColor;
        }

        tempTexture.SetPixels(fillPixels);

        // The destination y is always 0 and the block is screenShot.height wide by
        // screenShot.width tall, so at the default 512 by 512 the whole capture is copied
        // unchanged.
        tempTexture.SetPixels(0, screenShot.width - blockHeight, blockWidth, blockHeight, screenShot.GetPixels(srcX, srcY, blockWidth, blockHeight));

        tempTexture.Apply();
        Destroy(screenShot);
        screenShot = tempTexture;

        captureCamera.depthTextureMode = DepthTextureMode.DepthNormals;

        return screenShot;
    }

}
