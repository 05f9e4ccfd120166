using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShopPage : MonoBehaviour 
{
    public float pagePosition;
    public List<UIShopSlot> slots;
    public TMPro.TextMeshProUGUI pageName;
    public Image pageImage;
    public Color pageColor;
    
    /// <summary>
    /// Each time the page is enabled, its scale, position and colour are reset to the page's own
    /// values.
    /// </summary>
    public void OnEnable() 
    {
        transform.localScale = new Vector3(1, 1, 1);
        (transform as RectTransform).anchoredPosition = new Vector2(pagePosition, 0);
        pageImage.color = pageColor;
    }
}
