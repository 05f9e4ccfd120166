/*
 * Holds one canvas's scene references and serves the operations other scripts call on it: baking
 * the skinned mesh into a collider, retexturing through GameManager's materialInfo, switching
 * between the static head view and the canvas, and showing, animating, hiding or keying the
 * tutorial line. PrepareHead stores the current character in lastCharacter and ResetCanvas reads
 * it back, so ResetCanvas shows skins[0] unless PrepareHead ran first. The line methods all pick
 * index 0 for character 0 and index 1 for any other. BakeBackground merges the two halves of a
 * captured screenshot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.Serialization;
using UnityEngine.Profiling;

[System.Serializable]
public class CanvasHandler : MonoBehaviour
{
    public Vector3 cameraPosition;
    public Vector3 cameraEuler;
    public SkinnedMeshRenderer canvasMesh;
    public MeshRenderer canvasStaticMesh;
    public MeshCollider canvasCollider;
    public HeadAnimator head;
    public Animator canvasAnimation;
    public SpriteRenderer background;
    public CurvedLineRenderer[] tutorialLineRenderer;
    public List<Transform> keySpawnPoints;
    private int lastCharacter;

    public ProgressBarHandler progressBarHandler;
    public System.Action backAction;

    public void BakeCollider(MeshCollider customCollider = null)
    {
        Profiler.BeginSample("Bake collider");
        Mesh bakedMesh = new Mesh();
        bakedMesh.name = "Canvas Mesh";
        canvasMesh.gameObject.layer = 7;
        // BakeMesh snapshots the current pose into a new mesh on each call, so the collider
        // matches the pose at bake time only.
        canvasMesh.BakeMesh(bakedMesh);

        // Both exits end the profiler sample, keeping every BeginSample paired.
        if (customCollider != null)
        {
            customCollider.sharedMesh = bakedMesh;
            Profiler.EndSample();
            return;
        }
        
        canvasCollider.sharedMesh = bakedMesh;
        Profiler.EndSample();
    }

    public void ChangeSkin(int whiteTextureNumber = 0, int blackTextureNumber = 1, bool skinned = true)
    {
        Profiler.BeginSample("Skin change");
        head.gameObject.SetActive(skinned);
        // The textures go on the renderer's own material instance, but the collider is still
        // rebaked from canvasMesh even when the static mesh was retextured.
        Renderer rend = skinned ? (Renderer)canvasMesh : canvasStaticMesh;
        GameManager.instance.materialInfo.changeTexture(true, whiteTextureNumber, rend.material);
        GameManager.instance.materialInfo.changeTexture(false, blackTextureNumber, rend.material);
        BakeCollider();
        Profiler.EndSample();
    }

    public void ResetCanvas()
    {
        background.sprite = GameManager.instance.skins[lastCharacter];
        // The defaults pass skinned as true, which turns the head on, so it is turned off again
        // right after.
        ChangeSkin();
        head.gameObject.SetActive(false);
    }

    public void PrepareHead()
    {
        lastCharacter = GameManager.instance.currentCharacter;
        background.sprite = GameManager.instance.whiteInfo.selected.info.face;
        canvasStaticMesh.gameObject.SetActive(true);
        // This call is non-skinned, so ChangeSkin hides the head and retextures the static mesh
        // with the selected white and black skin ids.
        ChangeSkin(GameManager.instance.whiteInfo.selected.skinId, GameManager.instance.blackInfo.selected.skinId, false);
        head.gameObject.SetActive(false);
        head.PauseAnimation(true);
    }

    public void AnimateHead(Vector3 toolPosition, Vector3? moveDirection)
    {
        head.gameObject.SetActive(true);
        head.PauseAnimation(false);
        head.PositionalMove(toolPosition, moveDirection);
    }

    public void ResetHead()
    {
        head.PauseAnimation(true);
        canvasStaticMesh.gameObject.SetActive(false);
        head.gameObject.SetActive(false);
    }

    public void GetLinesReady()
    {
        CurvedLineRenderer line = GameManager.instance.currentCharacter == 0 ? tutorialLineRenderer[0] : tutorialLineRenderer[1];
        line.BakeMeshOnRightTime(canvasMesh, keySpawnPoints.Select(x => x.localPosition).ToArray());
        line.gameObject.SetActive(true);
        line.transform.localScale = new Vector3(2, 1, 1);
    }

    public void BakeBackground(Character character)
    {
        CaptureAndBakeCharacter capture = GameManager.instance.captureAndBakeCharacter;
        background.sprite = capture.captureSprite;
        // The height keeps the capture rect's aspect at half the screenshot width: a width of 1000
        // and a 400 by 600 rect give 500 × 600 / 400 = 750 rows.
        int height = (int)((capture.screenShotBack.width / 2f) * capture.teller.rect.height / capture.teller.rect.width);
        capture.screenShotBack.height = height;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < capture.screenShotBack.width / 2; x++)
            {
                int x2 = x + capture.screenShotBack.width / 2;
                Color color = capture.screenShotBack.GetPixel(x, y);
                Color color2 = capture.screenShotBack.GetPixel(x2, y);
                // A fully transparent black pixel, the default Color, counts as white before the
                // left and right halves of the same row are summed into the left pixel.
                if (color == default(Color))
                    color = Color.white;
                if (color2 == default(Color))
                    color2 = Color.white;
                capture.screenShotBack.SetPixel(x, y, color + color2);
                
            }
        }

        capture.screenShotBack.Apply();
        capture.DestroyCharacter();
    }

    public void HideLines()
    {
        CurvedLineRenderer line = GameManager.instance.currentCharacter == 0 ? tutorialLineRenderer[0] : tutorialLineRenderer[1];
        // Kill removes every tween targeted at this line, including both delayed calls that
        // AnimateLines tags with SetTarget, before the line is hidden.
        DOTween.Kill(line);
        line.StopAnimations();
        line.gameObject.SetActive(false);
    }

    public void AnimateLines()
    {
        CurvedLineRenderer line = GameManager.instance.currentCharacter == 0 ? tutorialLineRenderer[0] : tutorialLineRenderer[1];

        // After 0.5 s the colors animate once. ResetColors then repeats every 2 s until HideLines
        // kills the line's calls, because SetLoops(-1) means infinite.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            line.ChangeVertexColor();
            line.AnimateColor();
            // The outer call ignores time scale by DOTween's default, while this one, passed
            // false, follows it.
            DOVirtual.DelayedCall(2, () => { line.ResetColors(); }, false).SetLoops(-1).SetTarget(line);
        }).SetTarget(line);
    }

    public GameObject SpawnKey()
    {
        Profiler.BeginSample("Key Spawn");
        // As in GetLinesReady, only character 0 uses the first line; every other index uses the
        // second.
        var tutorialLine = this.tutorialLineRenderer[0].transform;
        if(GameManager.instance.currentCharacter != 0)
            tutorialLine = this.tutorialLineRenderer[1].transform;
        
        var spots = this.keySpawnPoints;
        //create the key    
        var key = Object.Instantiate(GameManager.instance.key, tutorialLine.transform).AddComponent<KeyBearer>();
        //get a location
        var point = GameManager.instance.core.GetBalancedPlacement(spots);
        //position the key based on the point
        key.transform.localPosition = new Vector3(point.position.x, point.position.y - 0.05f, point.position.z - 0.025f * 2);
        key.transform.localEulerAngles = new Vector3(0,0,-41 - 29.395f);
        //provide the keybearer with the spawnpoint reference
        key.spawnPoint = point;
        
        Profiler.EndSample();
        return key.gameObject;
    }

    public void OpenProcedureProgressBar()
    {
        progressBarHandler.gameObject.SetActive(true);
    }

    public void CloseProcedureProgressBar()
    {
        progressBarHandler.gameObject.SetActive(false);
    }

    public void CanvasEnable(bool enable)
    {
        gameObject.SetActive(enable);
    }

    public void Showing()
    {
        // Plays Showing from normalized time 0 on layer 0, so a repeated call restarts it.
        canvasAnimation.Play("Showing", 0, 0);
    }
}
