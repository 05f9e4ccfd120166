using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the tools screen's tiles out in pages of ten cells.
/// </summary>
public class UICells : MonoBehaviour
{
    public static UICells manager;

    public UITools tools;

    void Awake()
    {
        manager = this;
    }

    /// <summary>
    /// One skin tile for every skin of the tool, ten to a page, so the skins of the n-th tool added
    /// fill page n. A click selects the skin.
    /// </summary>
    public void CreateUISkins(UIToolObject tool, RectTransform[] pages, ref List<UIToolHandler> handlers)
    {
        for (int i = 0; i < tool.toolUpgrades.Count; i++)
        {
            int skin = i;
            UIToolHandler handler = Instantiate(tools.skinHandlerPrefab, pages[handlers.Count / 10]).GetComponent<UIToolHandler>();
            handler.transform.localScale = Vector3.one;
            handler.FillSkin(tool, skin);
            handler.onHandlerClick = () => tools.SelectSkin(handler, skin);
            handlers.Add(handler);
        }
    }

    // The first page with a free cell, or null when every page is full.
    public RectTransform GetHandlerSpace(RectTransform[] pages, out int page)
    {
        for (page = 0; page < pages.Length; page++)
        {
            if (pages[page].childCount < 10)
                return pages[page];
        }
        return null;
    }

    public Vector2 GetPosition(int page, out RectTransform pageRect)
    {
        pageRect = tools.pages[page];
        return pageRect.localPosition;
    }
}
