using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EffectsManager : MonoBehaviour
{
    [System.Serializable]
    public class LineDrawer
    {
        public LineRenderer line;

        // Each call draws a new copy of line, growing from from to to over duration.
        public void DrawLine(Vector3 from, Vector3 to, Color color, float duration, float width)
        {
            LineRenderer drawn = Object.Instantiate(line, line.transform.parent);
            drawn.gameObject.SetActive(true);
            drawn.positionCount = 2;
            drawn.startColor = drawn.endColor = color;
            drawn.startWidth = drawn.endWidth = width;
            drawn.SetPosition(0, from);
            drawn.SetPosition(1, from);
            DOTween.To(() => from, x => drawn.SetPosition(1, x), to, duration);
        }
    }

    public const int FinishExplode = 0;

    public static EffectsManager instance;

    public Transform uiTransform;
    public ParticleSystem[] effects;
    public LineDrawer lineRenderer;

    // Every money image spawned so far, and whether it is a ruby.
    private readonly Dictionary<GameObject, bool> moneyImages = new Dictionary<GameObject, bool>();

    public RectTransform rubyIcon => UIManager.instance.rubyIcon.rectTransform;

    private void Awake()
    {
        instance = this;
    }

    public RectTransform GetCoinsIcon(bool show)
    {
        if (show)
        {
            UIManager.instance.moneyText.DOFade(1f, 0.3f);
        }
        return UIManager.instance.coinsIcon.rectTransform;
    }

    public void SpawnNoObject(int effect, Vector3 position)
    {
        ParticleSystem spawned = Instantiate(effects[effect], position, Quaternion.identity, transform);
        spawned.Play();
        Destroy(spawned.gameObject, 3f);
    }

    /// <summary>
    /// Hands out an inactive copy of icon, reusing one given back by DespawnMoneyImage. With ui it
    /// is placed under uiTransform, else beside the icon.
    /// </summary>
    public static GameObject SpawnMoneyImage(Image icon, bool ui, bool ruby)
    {
        GameObject image = instance.moneyImages.FirstOrDefault(x => x.Key != null && !x.Key.activeSelf && x.Value == ruby).Key;
        if (image == null)
        {
            image = Instantiate(icon.gameObject, ui ? instance.uiTransform : icon.transform.parent);
            instance.moneyImages.Add(image, ruby);
        }
        image.SetActive(false);
        image.transform.localScale = Vector3.one;
        return image;
    }

    public static void DespawnMoneyImage(GameObject image)
    {
        image.SetActive(false);
    }
}
