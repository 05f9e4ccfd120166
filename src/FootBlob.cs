using UnityEngine;
using DG.Tweening;

public class FootBlob : Blob
{
    public Texture[] blackTextures;

    public SkinnedMeshRenderer afterBlob;

    /// <summary>
    /// These overrides require ChangeSkin and MoveBlobs to stay virtual or abstract in Blob.
    /// On the foot the blob gives way to clean skin: afterBlob shows, its black-skin slot taking the
    /// selected black skin's texture as the canvas does.
    /// </summary>
    public override void ChangeSkin()
    {
        destroyed = true;
        blobMesh.enabled = false;
        afterBlob.material.SetTexture(GameManager.instance.materialInfo.blackProperty, blackTextures[GameManager.instance.blackInfo.selected.skinId]);
        afterBlob.gameObject.SetActive(true);
    }

    public override void MoveBlobs()
    {
    }

    public void FinishBlob()
    {
    }

    public FootBlob() : base()
    {
    }
}
