/*
 * Drives one tile in a tool or skin grid. FillProcedure binds it as a tool tile and FillSkin as a
 * skin tile, and both end in RefreshUI, which syncs the marker, lock and selection icons with the
 * UIToolObject. A click on the tile only invokes onHandlerClick. OpenProcedure pushes the tool to
 * whichever selection screens exist and refreshes the GrowthPanel. ShowDay briefly swaps a locked
 * tile's image for its unlock-day label.
 */
using DG.Tweening;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIToolHandler : MonoBehaviour, IPointerClickHandler
{
    // Configuration

    public CanvasGroup canvas;
    public UIToolObject toolInfo;

    public TextMeshProUGUI procedureName;
    public Image procedureImage;
    public Image procedureBackground;
    public Image procedureLocked;
    public Image procedureLockedIcon;
    public Image selectIcon;
    public Image markerIcon;
    public CanvasGroup unlockDayGroup;
    public TextMeshProUGUI unlockDayText;

    public UIPerfectButton perfectButton;
    public Button infoButton;
    public int skinIndex = -1; // -1 on a tool tile, else the skin the tile shows
    public Action onHandlerClick;

    // Properties

    private float showDayTimestamp;

    // A tool tile shows its tool's lock, a skin tile its skin's.
    public bool unlocked
    {
        // With skinIndex 2, this reads and writes toolUpgrades[2].unlocked. Both branches assume
        // toolInfo is already assigned.
        get => skinIndex < 0 ? toolInfo.unlocked : toolInfo.toolUpgrades[skinIndex].unlocked;
        set
        {
            if (skinIndex < 0)
                toolInfo.unlocked = value;
            else
                toolInfo.toolUpgrades[skinIndex].UnlockSkin(value);
            // The setter refreshes the tile so the change shows at once, though RefreshUI's lock
            // overlay follows the tool's own lock flag.
            RefreshUI();
        }
    }

    // Implementation

    public void FillProcedure(UIToolObject _toolInfo)
    {
        toolInfo = _toolInfo;
        if (procedureName != null)
            procedureName.text = toolInfo.name;

        // The tile takes its picture from the first skin, and only when the list is non-empty and
        // that skin has an icon.
        if ( toolInfo.toolUpgrades.Count > 0 && toolInfo.toolUpgrades.First().icon != null && procedureImage != null )
            procedureImage.sprite = toolInfo.toolUpgrades.First().icon;

        RefreshUI();
    }

    /// <summary>
    /// toolIndex is a skin position and must be within toolUpgrades.
    /// </summary>
    public void FillSkin(UIToolObject _toolInfo, int toolIndex)
    {
        toolInfo = _toolInfo;
        skinIndex = toolIndex;
        if (procedureImage != null)
            procedureImage.sprite = toolInfo.toolUpgrades[toolIndex].icon;

        RefreshUI();
    }

    public void ShowDay()
    {
        // When there is no lock overlay or its object is inactive, the tile is reset: running
        // image tweens are killed, the image is shown and the day label is hidden.
        if ( procedureLocked == null || !procedureLocked.gameObject.activeSelf )
        {
            procedureImage.DOKill();
            procedureImage.gameObject.SetActive(true);
            unlockDayGroup.alpha = 0;
            unlockDayGroup.gameObject.SetActive(false);
            return;
        }

        unlockDayGroup.gameObject.SetActive(true);
        procedureImage.DOKill();
        procedureImage.gameObject.SetActive(false);
        // The label fades in over 0.25s and starts fading out 1.25s later while the image returns,
        // about 1.5s in all.
        unlockDayGroup.DOFade(1, 0.25f).Play();
        DOVirtual.DelayedCall(1.25f, () => {
            unlockDayGroup.DOFade(0, 0.25f).Play();
            procedureImage.gameObject.SetActive(true);
        } );
    }

    public void OpenProcedure()
    {
        // Tiles for tools whose day hasn't come do nothing. With currentDay 3 and unlockDay 5,
        // this returns.
        if ( toolInfo == null || GM.Current.metric.currentDay < toolInfo.unlockDay )
            return;

        ArcadeUIHandler handler = FindObjectOfType<ArcadeUIHandler>();
        if (handler != null)
        {
            FindObjectOfType<ArcadeUIHandler>().OnToolUpgradeSelect(toolInfo);
        }

        UIConstructionMode constructHandler = FindObjectOfType<UIConstructionMode>();
        if (constructHandler != null)
            constructHandler.OnToolUpgradeSelect(toolInfo);

        // This lookup has no null check, so a GrowthPanel is expected in the scene.
        FindObjectOfType<GrowthPanel>().RefreshUITools();
    }

    public void RefreshUI()
    {
        // The marker shows when the tool's name matches the starting tool or the challenge tool.
        if (markerIcon != null)
            markerIcon.gameObject.SetActive(toolInfo.name == UpgradeSystem.Current.startingTool.name || toolInfo.name == UpgradeSystem.Current.challengeTool.name);

        if (procedureLocked != null)
            procedureLocked.enabled = !toolInfo.unlocked;

        // currentTool values from 0 up show the select icon, and -1 hides it.
        selectIcon.gameObject.SetActive(toolInfo.currentTool > -1);
        // The label reads, for example, "DAY 5" when unlockDay is 5.
        if ( GM.Current != null && GM.Current.metric != null )
            unlockDayText.text = "DAY " + toolInfo.unlockDay;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onHandlerClick != null)
            onHandlerClick.Invoke();
    }

    public void Hide() { canvas.alpha = 0; }
    public void Show() { canvas.alpha = 1; }
}
