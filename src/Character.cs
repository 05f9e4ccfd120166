/*
 * Builds and drives one character. RandomGenerate fills info with CharacterAttribute records over
 * copies of GameManager's asset lists; all of them share one random salt, and some are filtered by
 * the character's procedures. CreateAvatar renders the character once with a temporary camera into
 * a Texture2D kept in avatar, and DisableAttribute strips the visuals of glasses, hair colour or
 * brows. MoveTo with a Transform tweens position and rotation, while MoveTo with a Vector3 and
 * MoveOnAnimationExit set an animator state and restart a coroutine that drags the hip bone toward
 * the target and keeps the root on it.
 */
using Sirenix.Serialization.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class Character : MonoBehaviour
{
    public enum AttributeType { Age, Hair, HairColor, EyesTexture, Glasses, BrowsColor, LipsColor, Clothes, DressColor,Accessory}

    public SkinnedMeshRenderer character;
    public SkinnedMeshRenderer dirtMask;

    public Animator anim;

    public Transform hairSlot, dressSlot, accessorySlot;
    public Transform brows;
    public Texture2D[] maskTextures;
    public string CharacterName;
    public int age;
    public string[] hobies = { "Coding", "Reading", "Uno", "Dancing", "Music", "Karate", "Smoking", "Fitness", "Baseball" };
    public bool male;
    public bool black;
    public Texture2D avatar;

    /// <summary>
    /// Picture illustrating all in one char profile
    /// </summary>
    [Serializable]
    public class CharacterStruct
    {
        public CharacterAttribute clothes;
        public CharacterAttribute clothesColor;
        public CharacterAttribute browsColor;
        public CharacterAttribute lipsColor;
        public CharacterAttribute eyesTexture;
        public CharacterAttribute glasses;
        public CharacterAttribute hairColor;
        public CharacterAttribute hair;
        public CharacterAttribute accessory;
    }
    public CharacterStruct info = new CharacterStruct();
    
    public bool NPC;
    public bool move;
    public bool finished;

    public List<Level.ProcedureType> procedures;

    public int introAnimation = 1;

    /// <summary>
    /// No attribute except race and gender
    /// </summary>
    public void RandomGenerate()
    {
        // Random.Range with ints excludes the top, so salt runs from 0 to 999, and every attribute
        // below gets the same value.
        int salt = Random.Range(0, 1000);
        info.clothes = new CharacterAttribute
        {
            values = new List<GameObject>(GameManager.instance.clothes),
            changerType = CharacterAttribute.ChangeType.List,
            affectedTag = "Dress",
            salt = salt
        };
        info.clothesColor = new CharacterAttribute
        {
            linkedAttribute = info.clothes,
            changerType = CharacterAttribute.ChangeType.OnlyColor,
            salt = salt
        };

        // The link runs both ways, so clothes and clothesColor each point to the other.
        info.clothes.linkedAttribute = info.clothesColor;

        info.accessory = new CharacterAttribute
        {
            values = new List<GameObject>(GameManager.instance.accessories),
            changerType = CharacterAttribute.ChangeType.OnlyObject,
            affectedTag = "Accessory",
            salt = salt
        };
        

        info.hair = new CharacterAttribute
        {
            values = new List<GameObject>(GameManager.instance.hair),
            changerType = CharacterAttribute.ChangeType.OnlyObject,
            affectedTag = "Hair",
            salt = salt
        };

        // Each helper returns a new list of the procedures without one type (Lips, Brows or
        // Glasses); only lipsColor, browsColor and glasses use them.
        List<Level.ProcedureType> rem() => (from x in procedures where x != Level.ProcedureType.Lips select x).ToList();
        List<Level.ProcedureType> remEyebrows() => (from x in procedures where x != Level.ProcedureType.Brows select x).ToList();
        List<Level.ProcedureType> remGlasses() => (from x in procedures where x != Level.ProcedureType.Glasses select x).ToList();

        //Generate colors
        info.hairColor = new CharacterAttribute
        {
            values = new List<Material>(GameManager.instance.hairMaterials),
            linkedAttribute = info.hair,
            changerType = CharacterAttribute.ChangeType.OnlyMaterial,
            meshSlot = hairSlot,
            salt = salt
        };
        info.lipsColor = new CharacterAttribute
        {
            values = new List<GameObject>(GameManager.instance.lipsMeshes),
            changerType = CharacterAttribute.ChangeType.OnlyObject,
            affectedTag = "Lips",
            defaultIndex = 0,
            salt = salt,
            procedures = rem(),
            colorEditable = true
        };
        info.eyesTexture = new CharacterAttribute
        {
            values = new List<GameObject>(GameManager.instance.eyeTextures),
            changerType = CharacterAttribute.ChangeType.List,
            affectedTag = "Eye",
            defaultIndex = 0,
            salt = salt
        };
        info.browsColor = new CharacterAttribute
        {
            values = new List<Material>(GameManager.instance.browsMat),
            changerType = CharacterAttribute.ChangeType.OnlyColor,
            meshSlot = brows,
            salt = salt,
        procedures = remEyebrows()
        };
        info.glasses = new CharacterAttribute
        {
            values = new List<GameObject>(GameManager.instance.glasses),
            changerType = CharacterAttribute.ChangeType.List,
            affectedTag = "Glasses",
            salt = salt,
            procedures = remGlasses(),
            classFabric = true
        };

        // Every direct child without an Animator is shown only when procedures contains Makeup,
        // and hidden otherwise.
        foreach (Transform feature in transform)
        if (!feature.GetComponent<Animator>())
            feature.gameObject.SetActive(Array.FindIndex(procedures.ToArray(), x => x == Level.ProcedureType.Makeup) >= 0);

    }

    public void ChangeSkinColor()
    {
        var material = character.material;
        // The lips and eye attributes' current values serve as the white and black texture indices
        // on the body's material instance.
        GameManager.instance.materialInfo.changeTexture(true, (int)info.lipsColor.attributeValue, material);
        GameManager.instance.materialInfo.changeTexture(false, (int)info.eyesTexture.attributeValue, material);
    }

    public Texture2D CreateAvatar(float fov = 50)
    {
        return CreateAvatar(new Vector3(0.2f, 8f, 9f), Quaternion.Euler(-8f, -187.021f, 0), 340, 390, fov);
    }
    
    /// <summary>
    /// Makes image of player in 2D using picture function of camera
    /// </summary>
    public Texture2D CreateAvatar(Vector3 cameraPosition, Quaternion cameraRotation, int width, int height, float fov = 50)
    {
        var pictureCamera = new GameObject("picture cam").AddComponent<Camera>();
        // The camera is parented beside the character but placed in world space, and it clears
        // only depth before its single render.
        pictureCamera.transform.parent = transform.parent;
        pictureCamera.transform.position = cameraPosition;
        pictureCamera.transform.rotation = cameraRotation;
        pictureCamera.fieldOfView = fov;
        pictureCamera.clearFlags = CameraClearFlags.Depth;

        RenderTexture rt = new RenderTexture(width, height, 24);
        pictureCamera.targetTexture = rt;
        Texture2D sendMessageTex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        pictureCamera.Render();
        // ReadPixels copies from the active render texture, so rt must be active before the read;
        // Apply uploads the copy, and active and targetTexture are reset before rt and the camera
        // are destroyed.
        RenderTexture.active = rt;
        sendMessageTex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        sendMessageTex.Apply();
        pictureCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        Destroy(pictureCamera.gameObject);
        avatar = sendMessageTex;
        return avatar;
    }

    public void SetAttribute(CharacterAttribute attribute, AttributeType type)
    {
        // Only Age is handled, copying age into the attribute; every other type leaves it
        // unchanged.
        switch(type)
        {
            case AttributeType.Age:
            attribute.attributeValue = age;
            break;

        }
    }
    /// <summary>
    /// Visual change of attributes
    /// </summary>
    public void DisableAttribute(Character.AttributeType type)
    {
        switch (type)
        {
            case AttributeType.Glasses:
                if (info.glasses.attributeValue == null)
                    return;
                // This takes the first object of the glasses' values, which must be a
                // List<GameObject>.
                GameObject glasObj = ((List<GameObject>)info.glasses.values)[0];
                // Any material that is also on this object's own SkinnedMeshRenderer is filtered
                // out of each glasses mesh, and then the glasses object is turned off.
                foreach (SkinnedMeshRenderer mesh in glasObj.GetComponentsInChildren<SkinnedMeshRenderer>())
                    foreach (Material mat in GetComponent<SkinnedMeshRenderer>().materials)
                    {
                        mesh.materials = mesh.materials.Where(x => x != mat).ToArray();
                    }
                glasObj.SetActive(false);
                break;
            case AttributeType.Hair:
                info.hairColor.attributeValue = null;
                break;
            case AttributeType.BrowsColor:
                var dmgMat = new Material(GameManager.instance.dirtMaskMat);
                // The eye attribute's value serves as the index into maskTextures.
                dmgMat.SetTexture("_Base", maskTextures[(int)info.eyesTexture.attributeValue]);

                character.materials = character.materials.Where(x => x != dirtMask.material && x != dmgMat).ToArray();
                dirtMask.material = null;

                info.browsColor.attributeValue = null;
                break;
        }
    }

    public void Start()
    {
    }
    /// <summary>
    /// Is animation being played on layer 0 and has it's given score value above given 
    /// </summary>
    /// <returns>Playing?</returns>
    public bool AnimationPlaying(string tag, float goTime = 0.95f)
    {
        float normalizedTime = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
        // Only the fractional part of normalizedTime counts, so a looping state passes once per
        // cycle: 2.97 gives 0.97, which meets the default 0.95.
        return anim.GetCurrentAnimatorStateInfo(0).IsTag(tag) && normalizedTime % 1f >= goTime;
    }

    public void PlayIdle()
    {
        anim.SetInteger("state", -9);
    }
    /// <summary>
    /// Move self with animation
    /// </summary>
    /// <param name="spot">Where should I go?</param>
    public void MoveTo(Transform spot, float time = 2.3f)
    {
        // Walking turns on at once and turns off only when the move tween completes.
        transform.DOMove(spot.position, time).OnComplete(() => anim.SetBool("Walking", false));
        var direction = (spot.position - transform.position).normalized;
        // Yaw comes from the reversed direction: a target straight along +z gives atan2(-1, 0),
        // which is -90 degrees.
        transform.DORotate(new Vector3(0, Mathf.Atan2(-direction.z, -direction.x) * Mathf.Rad2Deg, 0), time);
        anim.SetBool("Walking", true);
    }
    public void MoveTo(Vector3 position)
    {
        // Within 0.6 units the character only gets state -9 and does not move; a distance of
        // exactly 0.6 starts a move whose loop exits at once.
        if(Vector3.Distance(transform.position, position) < 0.6f)
        {
            anim.SetInteger("state", -9);
            return;
        }
        anim.SetInteger("state", 8);
        // Stopping and starting by name keeps a single move running, because StopCoroutine with a
        // string only stops coroutines that were started with a string.
        StopCoroutine("MoveOnAnimationCoroutine");
        StartCoroutine("MoveOnAnimationCoroutine", position);
    }
    public void MoveOnAnimationExit(Vector3 position)
    {
        anim.SetInteger("state", 8);
        StopCoroutine("MoveOnAnimationCoroutine");
        StartCoroutine("MoveOnAnimationCoroutine", position);
    }

    IEnumerator MoveOnAnimationCoroutine(Vector3 position)
    {
        // Waits until layer 0 is not in an Idle-tagged state past 95% of its cycle.
        yield return new WaitUntil(() => AnimationPlaying("Idle") == false);

        bool change = false;
        Transform hip = character.bones[5];

        while (Vector3.Distance(transform.position, position) > 0.6f)
        {
            // change makes the switch to -9 happen at most once per move, when an Idle-tagged
            // state reaches 95% of a cycle.
            if(AnimationPlaying("Idle") && !change)
            {
                anim.SetInteger("state", -9);
                change = true;
            }

            // The hip covers 2.3 × deltaTime of the remaining gap each frame, about 3.8% at 60
            // fps, so it eases in, and the loop ends once it is within 0.6 units.
            hip.position = Vector3.Lerp(hip.position, position, 2.3f * Time.deltaTime);

            // The root follows the hip.
            transform.position = hip.position;

            var direction = (position - transform.position).normalized;
            // This turn uses atan2(z, x) without the sign flip that MoveTo with a Transform
            // applies, and eases toward that yaw at rate 4 × deltaTime.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, Mathf.Atan2(direction.z, direction.x) * Mathf.Rad2Deg, 0), 4 * Time.deltaTime);

            yield return null;
        }
    }
}
