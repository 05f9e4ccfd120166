using UnityEngine;
using DG.Tweening;

public class FootBlob : Blob
{
    public Texture[] blackTextures;

    public SkinnedMeshRenderer afterBlob;

    /// <summary>
    /// These overrides require ChangeSkin and MoveBlobs to stay virtual or abstract in Blob.
    /// </summary>
    public override void ChangeSkin()
    {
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
