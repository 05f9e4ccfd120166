/*
 * Spins an object in place and, once a countdown started in Start reaches finishTime, replaces its
 * look with a copy of End.instance.BloodGreen whose rigidbody parts are launched outward. When a
 * UIManager exists, it then runs a chain of DOTween delayed calls that update the UI equipment
 * slot and the waiter animator. Start and ChangeSkin share blobs, which is refilled from blooob
 * whenever a rigidbody is added, and MoveBlobs pushes every entry upward against gravity. Update
 * drives the countdown through time and finishTime. destroyed is set two seconds after ChangeSkin
 * starts, and it stops both the per-frame scale snap and further ChangeSkin calls.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BLOOB!
/// </summary>
public class Blob : MonoBehaviour
{
    public Transform blooob;
    public SkinnedMeshRenderer blobMesh;
    public CurvedLineRenderer tutorialLineRenderer;

    public Collider col;
    ///<summary> Level complete FX </summary>
    public ParticleSystem endFx;
    ///<summary> Interact FX </summary>
    public ParticleSystem pressFx;
    public float timeToDestroy;

    public Rigidbody[] blobs;

    /// <summary>
    /// Delta time
    /// </summary>
    [HideInInspector]
    public float time;
    /// <summary>
    /// Delta time plus timeToDestroy
    /// </summary>
    [HideInInspector]
    public float finishTime;
    /// <summary>
    /// Was this blob turned into blood yet
    /// </summary>
    [HideInInspector]
    public bool destroyed;
    /// <summary>
    /// Visual FX
    /// </summary>
    public bool disableTutorialLines;

    private void Start()
    {
        // Both values use the clock that Update advances by Time.deltaTime, so with time 0 and
        // timeToDestroy 3 the blob turns to blood about 3 seconds after Start.
        finishTime = time + timeToDestroy;

        var min = blobMesh.bounds.min;
        var max = blobMesh.bounds.max;      

        void AddRigi(GameObject gameObject)
        {
            Vector3 randomPoint = new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
            var rigidb = gameObject.AddComponent<Rigidbody>();
            // The velocity has length 50 and points from the world origin toward a random point in
            // the mesh's world-space bounds; a point at (0, 3, 4) gives (0, 30, 40).
            rigidb.velocity = (randomPoint * 50) / randomPoint.magnitude;
            blobs = blooob.transform.GetChildrenWithComponent<Rigidbody>().Select(x => x.GetComponent<Rigidbody>()).ToArray();
            foreach (Collider col in gameObject.transform.GetComponentsInChildren<Collider>())
            {
                col.isTrigger = false;
            }
        }

        // GetInt returns 0 when levelNumber is absent, so that case also takes the level-0 path:
        // no rigidbody is added, a spawn sound plays and the scale starts at zero, which Update
        // snaps to 0.5 on its first frame.
        if (PlayerPrefs.GetInt("levelNumber") > 0)
            AddRigi(blooob.gameObject);
        else
        {
            AudioManager.instance.Play("l0BlobSpawn", transform);
            transform.localScale = Vector3.zero;
        }

        foreach (Rigidbody rigidbody in blobs)
            rigidbody.isKinematic = false;

        blooob.transform.GetComponentWithComponent<MeshCollider>().isTrigger = false;
    }

    private void Update()
    {
        // The capsule is on only while the scale vector is longer than 1; at the snapped 0.5 per
        // axis its length is about 0.87, so it stays off.
        if(GetComponent<CapsuleCollider>() != null)
            GetComponent<CapsuleCollider>().enabled = transform.localScale.magnitude > 1;

        gameObject.layer = 8;

        // Adding the difference sets every axis straight to 0.5 in one frame whenever x is below
        // 10, until the blob is destroyed; then the pop and Finish can hide it.
        if (transform.localScale.x < 10f && !destroyed)
            transform.localScale += (Vector3.one * .5f - transform.localScale);

        // This is fifteen degrees about world Y per frame, not scaled by deltaTime, so the spin
        // rate follows the frame rate.
        this.transform.Rotate(new Vector3(0, 15f, 0), Space.World);

        time += Time.deltaTime;

        // ChangeSkin resets time to 0, so this branch is reached again only after time climbs back
        // to finishTime; the destroyed flag, set two seconds into ChangeSkin, ends further calls.
        if (finishTime <= time)
        {
            if (!destroyed)
                ChangeSkin();
        }
        else if(!disableTutorialLines)
        {
            tutorialLineRenderer.BakeMeshOnRightTime(blobMesh);
            tutorialLineRenderer.transform.localScale = new Vector3(30,30,30);
        }
    }

    /// <summary>
    /// Replaces this blob with one that has blood skin
    /// </summary>
    public virtual void ChangeSkin()
    {
        // Unlike the helper in Start, this one reads the bounds on each call and makes each part a
        // trigger tagged last with a DragRigidbody component.
        void AddRigi(GameObject gameObject)
        {
            BoxCollider col = gameObject.AddComponent<BoxCollider>();
            col.isTrigger = true;
            col.tag = "last";
            var min = blobMesh.bounds.min;
            var max = blobMesh.bounds.max;
            gameObject.AddComponent<DragRigidbody>();
            Vector3 randomPoint = new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
            var rigidb = gameObject.AddComponent<Rigidbody>();
            rigidb.velocity = (randomPoint * 50) / randomPoint.magnitude;
            blobs = blooob.transform.GetChildrenWithComponent<Rigidbody>().Select(x => x.GetComponent<Rigidbody>()).ToArray();
        }

        gameObject.tag = "last";
        time = 0;

        // This writes the scale onto the shared BloodGreen object itself, not only the copy; the
        // copy's scale is then taken from blobMesh just below.
        End.instance.BloodGreen.transform.localScale = new Vector3(4f, 4f, 4f);

        GameObject obj = Instantiate(End.instance.BloodGreen, transform);
        obj.transform.localPosition = new Vector3(0f, 0f, 0f);
        obj.transform.localRotation = Quaternion.Euler(0, blobMesh.transform.localRotation.eulerAngles.y, blobMesh.transform.localRotation.eulerAngles.z);
        obj.transform.localScale = blobMesh.transform.localScale;

        Renderer[] rends = obj.transform.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in rends)
        {
            rend.gameObject.tag = "last";
            rend.forceRenderingOff = false;
            rend.enabled = false;
        }

        obj.tag = "last";
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        var end = obj.GetComponent<End>();
        end.col = obj.gameObject.AddComponent<MeshCollider>();
        end.col.isTrigger = false;
        end.sound = GameManager.instance.bloodSplash;
        foreach (var t in end.core.transform.GetChildrenWithComponent<Rigidbody>())
        {
            AddRigi(t.gameObject);
        }

        // This is checked once here, so the delayed callbacks below use the same answer even if
        // UIManager.instance changes later.
        bool animtrue = UIManager.instance != null;

        // animate the treatment level blood thing
        if (animtrue)
            UIManager.instance.waiterAnimator.SetTrigger("Walk");


        // Timeline: at 2 s the end effect appears and destroyed is set; with a UIManager, audio
        // speed drops to 0 at 3 s, the blob vanishes at 3.86 s, the slot is restored and the
        // waiter walks back at 5.86 s, and the hold and sad flags clear at 8.86 s. The two outer
        // calls use DOTween's default of ignoring time scale; the three that pass false follow
        // Time.timeScale.
        DOVirtual.DelayedCall(2f, () =>
        {
            endFx.transform.parent = null;
            destroyed = true;
            endFx.gameObject.SetActive(true);
            // at the end of the level, the balloon goes flying off the screen, the waiter comes back without the balloon in hand, this should happen after the blood thing rises to hit the kid
            if (animtrue)
            {
                UIManager.instance.currentLevel = logs.instance.level;
                UIManager.instance.Equipment.transform.GetChild(UIManager.instance.currentLevel).GetComponent<Image>().overrideSprite = End.instance.balloonImage;
                UIManager.instance.Equipment.transform.GetChild(UIManager.instance.currentLevel).GetChild(0).GetComponent<TextMeshProUGUI>().text = "0";

                Sprite OGBloon = End.instance.balloonImage;

                DOVirtual.DelayedCall(1, () => // POP BALLOON
                {
                    // Audio pauses for the pop unless the speedSkip preference is exactly on; a
                    // missing key is not on, so it also pauses.
                    if(!PlayerPrefs.GetString("speedSkip").Equals("on"))
                        AudioManager.instance.speed = 0;

                    DOVirtual.DelayedCall(.860f, () =>
                    {
                        transform.localScale = Vector3.zero;
                        if (!PlayerPrefs.GetString("speedSkip").Equals("on"))
                        {
                            AudioManager.instance.speed = 1;
                            UIManager.instance.Dim();
                        }

                        UIManager.instance.waiterAnimator.SetBool("WaiterSad", true);

                        DOVirtual.DelayedCall(2, () =>
                        {
                            UIManager.instance.Equipment.transform.GetChild(UIManager.instance.currentLevel).GetComponent<Image>().overrideSprite = OGBloon;
                            UIManager.instance.Equipment.transform.GetChild(UIManager.instance.currentLevel).GetChild(0).GetComponent<TextMeshProUGUI>().text = "1";
                            UIManager.instance.waiterAnimator.SetBool("WaiterIdle", false);
                            UIManager.instance.waiterAnimator.SetTrigger("Walkback");

                            UIManager.instance.waiterAnimator.SetBool("Holdball", true);

                            DOVirtual.DelayedCall(3, () =>
                            {
                                UIManager.instance.waiterAnimator.SetBool("Holdball", false);
                                UIManager.instance.waiterAnimator.SetBool("WaiterSad", false);
                            }, false);
                        }, false);
                    }, false);
                });
            }
        });
    }
/// <summary>
/// Shrinks the blob away after timeToDestroy
/// </summary>
    public virtual IEnumerator Finish()
    {
        yield return new WaitForSeconds(timeToDestroy);
        
        pressFx.transform.parent = null;
        transform.localScale = Vector3.one;
        transform.DOScale(Vector3.zero, 0.5f);

        pressFx.gameObject.SetActive(true);
    }

    /// <summary>
    /// Counteracts gravity on the blob parts
    /// </summary>
    public virtual void MoveBlobs()
    {
        foreach (Rigidbody rb in blobs)
        {
            // Each body gets an equal share of the core's weight as an upward force; with gravity
            // y of -9.81, a core mass of 2 and 4 entries, each gets 4.905 N, 19.62 N in total. An
            // empty array skips the loop, so Length is never 0 in the division.
            rb.AddForce(new Vector3(0f, -Physics.gravity.y * GameManager.instance.core.GetComponent<Rigidbody>().mass / blobs.Length));
        }

        if (GameManager.instance.currentCharacter != GameManager.instance.targetedCharacter && tutorialLineRenderer.gameObject.activeSelf)
        {
            tutorialLineRenderer.GetComponent<CurvedLineRenderer>().BakeMeshOnRightTime(blobMesh, GameManager.instance.core.transform);
        }
    }
}
