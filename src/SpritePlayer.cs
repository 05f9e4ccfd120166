/*
 * Plays a sprite flipbook on a SpriteRenderer through a coroutine started in Start. When
 * lookAtCamera is set, Update also turns the object each frame.
 */
using System.Collections;
using UnityEngine;

public class SpritePlayer : MonoBehaviour
{
    public bool loop;

    public SpriteRenderer render;

    public Sprite[] sprites;

    public int fps;

    public bool lookAtCamera;

    private Vector3 lastCameraPosition;
    
    private void Start()
    {
        base.StartCoroutine(this.SpriteStream());
    }

    private void Update()
    {
        if (this.lookAtCamera)
        {
            this.LookAtCamera();
        }
    }

    private void LookAtCamera()
    {
        // lastCameraPosition starts at the origin, so on the first call the object faces along the
        // camera's position vector. While the camera moves, forward follows the direction of its
        // motion; when the camera stands still, forward points from the camera to this object.
        Vector3 cameraMotion = Camera.main.transform.position - this.lastCameraPosition;
        if (cameraMotion != Vector3.zero)
        {
            base.transform.forward = cameraMotion;
            this.lastCameraPosition = Camera.main.transform.position;
            return;
        }
        base.transform.forward = (base.transform.position - Camera.main.transform.position).normalized;
    }

    public IEnumerator SpriteStream()
    {
        for (; ; )
        {
            for (int i = 0; i < this.sprites.Length; i++)
            {
                // The wait comes before each sprite is shown, so with fps 10 every sprite appears
                // 0.1 seconds after the previous one.
                yield return new WaitForSeconds(1f / (float)this.fps);
                this.render.sprite = this.sprites[i];
            }
            // A non-looping stream stays on the last sprite; one with no sprites ends.
            if (!this.loop || this.sprites.Length == 0)
            {
                break;
            }
        }
        yield break;
    }
}
