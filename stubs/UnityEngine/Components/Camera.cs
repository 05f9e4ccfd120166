// Stand-in for the Unity engine's Camera and Light (UnityEngine): a plain projection for point conversions, Render only clears the target.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    [Flags]
    public enum DepthTextureMode { DepthNormals = 2 }

    public class Camera : Behaviour
    {
        float m_Aspect = -1f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        // Normalized viewport rectangle on the target.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Width over height of pixelRect unless set.
        public float aspect
        {
            get
            {
                Rect px = pixelRect;
                return m_Aspect > 0f ? m_Aspect : px.height > 0f ? px.width / px.height : 1f;
            }
            set => m_Aspect = value;
        }

        // The target is targetTexture, else the screen (Screen.width x Screen.height).
        public Rect pixelRect
        {
            get
            {
                Vector2 s = TargetSize();
                Rect r = rect;
                return new Rect(r.x * s.x, r.y * s.y, r.width * s.x, r.height * s.y);
            }
            set
            {
                Vector2 s = TargetSize();
                rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y);
            }
        }

        Vector2 TargetSize() => targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height);

        // Half the view's size at distance z in front of the camera.
        Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        // Screen x, y in pixels from the bottom-left; z is the distance in front of the camera (the transform's scale is ignored).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfSize(l.z);
            Rect px = pixelRect;
            return new Vector3(px.x + (l.x / half.x + 1f) * 0.5f * px.width, px.y + (l.y / half.y + 1f) * 0.5f * px.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect px = pixelRect;
            Vector2 half = HalfSize(position.z);
            var l = new Vector3(((position.x - px.x) / px.width * 2f - 1f) * half.x, ((position.y - px.y) / px.height * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * l;
        }

        // Starts on the near plane; perspective rays leave from the camera's position through the point.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 p = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            return new Ray(p, orthographic ? transform.forward : p - transform.position);
        }

        // No renderer: the target texture is cleared to backgroundColor when clearFlags is SolidColor or Skybox.
        public void Render()
        {
            if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
            {
                targetTexture.Fill(backgroundColor);
            }
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
