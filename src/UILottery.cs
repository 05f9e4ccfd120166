/*
 * Runs a lottery popup around a sphere rigidbody and a machine built from separate parts. OnEnable
 * resets the canvas and calls RunLottery, which restores the parts, fills the balls and slides the
 * sphere in. WatchAD then launches the sphere through GetTreasure. GiveBall plays the slowed-down
 * opening and scatters the parts through ShakeLottery. Close draws a pooled ball, throws it in
 * from one of three doors, restores the time scale and raises onLotteryClose. The part poses and
 * the ball pool are built on first use and reused on later openings.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;

public class UILottery : MonoBehaviour
{
    public AnimationCurve SlowmotionCurve;
    public CanvasGroup group;
    public Rigidbody sphere;
    public Image foreground;
    public GameObject lottery;
    public GameObject lotteryGraphic;
    public List<GameObject> lotteryParts;
    public GameObject lotteryPartsGroup;
    public GameObject lotteryStatic;
    public ParticleSystem fx;
    public ParticleSystem openFx;
    public ParticleSystem boomFX;

    public CanvasGroup buttonCanvas;

    /// <summary>
    /// Pool built once by FillBalls from the default skin with gravity off; Close draws one at
    /// random, so FillBalls must have run before Close.
    /// </summary>
    private List<GameObject> balls;

    public UIPerfectButton adButton;
    public TextMeshProUGUI noThanks;

    private Rigidbody rolledBall;
    /// <summary>
    /// Local positions of lotteryParts, index-aligned with that list; ShakeLottery puts each part
    /// back here before scattering it.
    /// </summary>
    private List<Vector3> partsPositions;
    /// <summary>
    /// World Euler angles captured with partsPositions; they are reapplied before each relative
    /// spin so every spin starts from the same pose.
    /// </summary>
    private List<Vector3> partsRotations;

    public UnityEvent onLotteryClose;

    private Rigidbody treasureBall;

    List<Vector3> spawnPositions;

    private void OnEnable()
    {
        lottery.SetActive(true);
        // Parks the machine off to the left; GetTreasure later slides it to x -360.
        lottery.transform.localPosition = new Vector3(-690f, -38f, 0f);
        group.alpha = 1f;
        lotteryGraphic.SetActive(true);
        // Buttons stay hidden and unclickable until FadeLottery(true) reveals them.
        buttonCanvas.alpha = 0f;
        buttonCanvas.interactable = false;
        buttonCanvas.blocksRaycasts = false;
        RunLottery();
    }

    private void RunLottery()
    {
        // Captured only on the first run so later openings restore the starting layout, not the
        // scattered one ShakeLottery leaves behind.
        if (partsPositions == null)
        {
            partsPositions = new List<Vector3>();
            for (int i = 0; i < lotteryParts.Count; i++)
            {
                partsPositions.Add(lotteryParts[i].transform.localPosition);
            }
        }

        if (partsRotations == null)
        {
            partsRotations = new List<Vector3>();
            for (int i = 0; i < lotteryParts.Count; i++)
            {
                partsRotations.Add(lotteryParts[i].transform.eulerAngles);
            }
        }

        for (int i = 0; i < lotteryParts.Count; i++)
        {
            lotteryParts[i].transform.localPosition = partsPositions[i];
            lotteryParts[i].SetActive(false);
        }

        lotteryPartsGroup.SetActive(false);
        lotteryStatic.SetActive(false);
        fx.gameObject.SetActive(false);
        openFx.gameObject.SetActive(false);
        boomFX.gameObject.SetActive(false);
        foreground.gameObject.SetActive(false);
        // Non-kinematic only while FillBalls runs, then switched to kinematic below so the tweens,
        // not physics, move the sphere in.
        sphere.isKinematic = false;
        FillBalls(10);

        // Toggling the sphere off and on re-runs its components' OnDisable and OnEnable.
        sphere.gameObject.SetActive(false);
        foreground.gameObject.SetActive(true);
        sphere.gameObject.SetActive(true);
        sphere.isKinematic = true;
        sphere.transform.localPosition = new Vector3(-20f, 20f, 0f);
        sphere.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
        // Slides from x -20 to -7 in 0.5 s, pauses 0.2 s, then eases to (4, 22) in 0.35 s.
        DOTween.Sequence()
            .Append(sphere.transform.DOLocalMove(new Vector3(-7f, 20f, 0f), 0.5f))
            .AppendInterval(0.2f)
            .Append(sphere.transform.DOLocalMove(new Vector3(4f, 22f, 0f), 0.35f).SetEase(Ease.OutSine));
    }



    public void FadeLottery(bool show)
    {
        if (show)
        {
            // Buttons appear and become clickable after 0.6 s; hiding instead switches off the
            // foreground, sphere and machine at once with no tween.
            DOTween.Sequence()
                .AppendInterval(0.6f)
                .AppendCallback(() =>
                {
                    buttonCanvas.alpha = 1f;
                    buttonCanvas.interactable = true;
                    buttonCanvas.blocksRaycasts = true;
                });
        }
        else
        {
            foreground.gameObject.SetActive(false);
            sphere.gameObject.SetActive(false);
            lottery.SetActive(false);
        }
    }


    public void WatchAD()
    {
        GetTreasure();

        // Endless 1.1x yoyo pulse; nothing in this class stops it.
        adButton.transform.DOScale(1.1f, 0.15f).SetLoops(-1, LoopType.Yoyo);
    }

    public void GiveBall(bool success)
    {
        foreground.gameObject.SetActive(true);
        sphere.gameObject.SetActive(true);
        sphere.isKinematic = true;

        sphere.transform.DOLocalMove(new Vector3(-20f, 60f, 0f), 0.45f);

        sphere.GetComponent<ParticleSystem>().Play();

        // Eases the time scale toward 0.1 on unscaled time, so the slow-down itself is not slowed.
        DOVirtual.Float(Time.timeScale, 0.1f, 0.4f, x => Time.timeScale = x).SetUpdate(true);

        fx.gameObject.SetActive(true);
        fx.Play();

        openFx.gameObject.SetActive(true);
        openFx.Play();

        adButton.transform.SetParent(null);

        // The whole sequence runs on unscaled time. After 0.75 s it slows further to 0.05, then
        // hides the sphere and machine graphic, and finally ramps the time scale back to 1.
        DOTween.Sequence()
            .SetUpdate(true)
            .AppendInterval(0.75f)
            .Append(DOVirtual.Float(Time.timeScale, 0.05f, 0.45f, x => Time.timeScale = x).SetUpdate(true))
            .AppendInterval(0.45f)
            .SetUpdate(true)
            .AppendCallback(() =>
            {
                sphere.gameObject.SetActive(false);
                sphere.GetComponent<ParticleSystem>().Stop();
                lotteryGraphic.SetActive(false);
            })
            .AppendInterval(0.25f)
            .Append(DOVirtual.Float(Time.timeScale, 1f, 0.45f, x => Time.timeScale = x));

        ShakeLottery();
    }

    private void ShakeLottery()
    {
        for (int i = 0; i < lotteryParts.Count; i++)
        {
            lotteryParts[i].transform.localPosition = partsPositions[i];
        }

        // Part 0 always flies to a fixed spot and turns a quarter turn, while parts 1 to 4 get
        // random targets and spins. lotteryParts therefore needs at least five entries, and any
        // beyond the fifth stay hidden as RunLottery left them.
        lotteryParts[0].SetActive(true);
        lotteryParts[0].transform.eulerAngles = partsRotations[0];
        lotteryParts[0].transform.DOLocalMove(new Vector3(-550f, -10f), 0.35f);
        lotteryParts[0].transform.DOLocalRotate(new Vector3(0f, 0f, -90f), 0.35f).SetRelative();

        for (int i = 1; i < 5; i++)
        {
            lotteryParts[i].SetActive(true);
            lotteryParts[i].transform.eulerAngles = partsRotations[i];
            lotteryParts[i].transform.DOLocalMove(new Vector3(Random.Range(-420f, -200f), Random.Range(-550f, -300f), 0f), 0.35f);
            lotteryParts[i].transform.DOLocalRotate(new Vector3(0f, 0f, Random.Range(-360f, -90f)), 0.35f).SetRelative();
        }
    }



    private void GetTreasure()
    {
        sphere.GetComponent<ParticleSystem>().Play();

        sphere.gameObject.SetActive(true);
        sphere.transform.localPosition = new Vector3(30f, 0f);
        sphere.isKinematic = false;
        // Velocity after the 25x factor is (500, -187.5): fast to the right and slightly down.
        sphere.velocity = new Vector3(20f, -7.5f, 0f) * 25f;

        sphere.transform.localEulerAngles = Vector3.zero;
        foreground.gameObject.SetActive(false);
        lotteryStatic.SetActive(true);
        // The static machine starts tilted -75 degrees and straightens over 1 s.
        lotteryStatic.GetComponent<RectTransform>().localEulerAngles = new Vector3(0f, 0f, -75f);
        lotteryStatic.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, 0f), 1f);
        lotteryPartsGroup.SetActive(true);
        lotteryGraphic.SetActive(true);
        lottery.transform.rotation = Quaternion.identity;
        lottery.transform.DORotate(new Vector3(0f, 0f, 18f), 1.2f).SetRelative();
        lottery.transform.DOLocalMove(new Vector3(-360f, -38f, 0f), 2f).SetDelay(0.15f);
        group.DOFade(1f, 1f).SetDelay(0.5f);

        // Iterates a copy of activeBalls so the list can change during the loop. Each ball gets an
        // upward impulse plus the sphere's normalized world position, and a random spin of 360 to
        // 720.
        foreach (GameObject ball in new List<GameObject>(sphere.gameObject.GetComponent<LotteryCollider>().activeBalls))
        {
            ball.GetComponent<Rigidbody>().AddForce(sphere.transform.position.normalized + new Vector3(0f, 1f, 0f), ForceMode.Impulse);
            ball.GetComponent<Rigidbody>().AddTorque(new Vector3(0f, 0f, Random.Range(360f, 720f)), ForceMode.Impulse);
        }
    }

    public void Close()
    {
        // An empty pool would throw here.
        int index = Random.Range(0, balls.Count);
        rolledBall = balls[index].GetComponent<Rigidbody>();
        rolledBall.transform.localPosition = new Vector3(0f, 40f, 0f);
        rolledBall.transform.localScale = Vector3.one;
        rolledBall.gameObject.SetActive(true);
        rolledBall.isKinematic = false;
        rolledBall.velocity = Vector3.zero;
        rolledBall.angularVelocity = Vector3.zero;

        spawnPositions = new List<Vector3>()
        {
            new Vector3(345f, -390),
            new Vector3(-385f, -485),
            new Vector3(470f, -535)
        };

        adButton.transform.SetParent(null);

        if (treasureBall != null)
            treasureBall.isKinematic = false;

        var door = spawnPositions[Random.Range(0, 3)];
        // Horizontal speed is only the sign of the door's x clamped to ±1: doors at x 345 and 470
        // give 1, the door at -385 gives -1. Vertical speed is always 5.
        var velocity = new Vector3(Mathf.Clamp(door.x, -1f, 1f), 5f);
        rolledBall.velocity = velocity;
        rolledBall.transform.localPosition = door;
        spawnPositions.Remove(door);

        // Restores normal time in case GiveBall's slow motion is still running, then hides the
        // group before notifying listeners.
        Time.timeScale = 1f;
        group.alpha = 0f;
        onLotteryClose?.Invoke();
    }

    private void FillBalls(int count)
    {
        // The pool is created only on the first call; later calls with a different count leave its
        // size unchanged.
        if (balls == null)
        {
            balls = new List<GameObject>();
            for (int i = 0; i < count; i++)
            {
                var newBall = FirebaseRemoteConfig.defaultSkin.Instantiate(transform);
                newBall.name = FirebaseRemoteConfig.defaultSkin.name + "_Lottery";
                newBall.GetComponent<Rigidbody>().useGravity = false;
                balls.Add(newBall);
            }
        }

        // Each spawn takes a distinct random player from a copy of GameData's players, so at most
        // min(count, players) balls appear; for example, count 10 with 4 players spawns 4.
        HashSet<BasePlayer> skins = new HashSet<BasePlayer>(GameData.instance.players);
        for (int i = 0; i < count; i++)
        {
            if (skins.Count == 0)
                break;

            var player = skins.Random();
            skins.Remove(player);

            // These balls are parented to the machine at y 171 with x from -440 to 439. They are
            // not added to the pool.
            GameObject newBall = sphere.gameObject.GetComponent<LotteryCollider>().spawnableBall.Instantiate();
            newBall.transform.SetParent(lottery.transform);
            newBall.transform.localPosition = new Vector3(Random.Range(-440, 440), 171, 0);

            BasePlayer basePlayer = newBall.GetComponent<BasePlayer>();
            if (basePlayer != null)
                basePlayer.Materialize();

            newBall.name = player.name;

            newBall.GetComponent<Rigidbody>().useGravity = true;
        }
    }

    public void LoadBalls(int count)
    {
        // Each active ball is moved to spawnParent, removed from the collider's list and destroyed
        // before refilling. A copy is iterated because the list shrinks during the loop.
        LotteryCollider collider = sphere.gameObject.GetComponent<LotteryCollider>();
        List<GameObject> activeBalls = new List<GameObject>(collider.activeBalls);
        foreach (GameObject ball in activeBalls)
        {
            ball.transform.SetParent(collider.spawnParent);
            collider.activeBalls.Remove(ball);
            Destroy(ball);
        }

        FillBalls(count);
    }
}
