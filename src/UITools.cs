/*
 * Builds and drives the tool and skin selection screen. Initialize prepares every tool.
 * PrepareTools then puts one handler per tool into a slot of pages, puts the tools' skin handlers
 * into skinPages through UICells.manager, and loads saved unlock flags into those handlers. The
 * unlock methods set handler flags and write them back through SaveHandler.manager. Show, Hide,
 * ShowToolSkins and BackToTools slide the groups and panel with 0.3 s DOTween moves.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class UITools : UIScreen
{
	public void Initialize()
	{
		foreach (UIToolObject tool in this.allTools)
		{
			tool.Initialize();
		}
		this.PrepareTools(this.allTools);
	}

	public void PrepareTools(List<UIToolObject> tools)
	{
		this.toolsHandlers = new List<UIToolHandler>();
		this.totalTools = tools.Count;
		// Ten tools fit a page, so 23 tools give ceil(2.3) = 3 pages.
		this.totalPages = Mathf.CeilToInt((float)this.totalTools / 10f);
		this.toolSkinHandlers = new List<UIToolHandler>();
		for (int i = 0; i < this.totalTools; i++)
		{
			this.CreateToolHandler(tools[i]);
			UICells.manager.CreateUISkins(tools[i], this.skinPages, ref this.toolSkinHandlers);
		}
		// Runs after every handler exists, because LoadData writes saved flags into them.
		this.LoadData();
	}

	public UIToolObject GetTool(string toolName)
	{
		return this.allTools.Find((UIToolObject x) => x.name == toolName);
	}

	public void UnlockTool(string toolName)
	{
		// If no handler has this name, Find returns null and the next line throws.
		UIToolHandler handler = this.toolsHandlers.Find((UIToolHandler x) => x.toolInfo.name == toolName);
		if (!handler.unlocked)
		{
			handler.unlocked = true;
		}
		// Saves even when the tool was already unlocked.
		this.SaveData();
	}

	public void UnlockAll()
	{
		foreach (UIToolHandler toolHandler in this.toolsHandlers)
		{
			toolHandler.unlocked = true;
		}
		foreach (UIToolHandler skinHandler in this.toolSkinHandlers)
		{
			skinHandler.unlocked = true;
		}
		this.SaveData();
	}

	public void CreateToolHandler(UIToolObject toolInfo)
	{
		// A null slot means there is no room in pages, and this tool gets no handler.
		RectTransform handlerSpace = UICells.manager.GetHandlerSpace(this.pages, out var _);
		if (handlerSpace == null)
		{
			return;
		}
		UIToolHandler component = UnityEngine.Object.Instantiate<GameObject>(this.toolHandlerPrefab, handlerSpace).GetComponent<UIToolHandler>();
		this.toolsHandlers.Add(component);
		component.transform.SetParent(handlerSpace);
		component.transform.localScale = Vector3.one;
		component.FillProcedure(toolInfo);
		// The tool's position in allTools is captured, so each button's listener closes over its
		// own index.
		int index = this.allTools.IndexOf(toolInfo);
		component.infoButton.onClick.RemoveAllListeners();
		component.infoButton.onClick.AddListener(delegate()
		{
			this.allTools[index].info.SetBool("open", false);
		});
	}

	public void ShowToolSkins(UIToolHandler handler)
	{
		foreach (UIToolHandler skinHandler in this.toolSkinHandlers)
		{
			UnityEngine.Object.Destroy(skinHandler.gameObject);
		}
		this.toolSkinHandlers.Clear();
		UICells.manager.CreateUISkins(handler.toolInfo, this.skinPages, ref this.toolSkinHandlers);
		this.toolNameText.text = handler.toolInfo.name;
		// Slides the panel down by half its height, e.g. 400 units for an 800-unit-tall panel.
		this.panel.DOMove(this.panel.position - new Vector3(0f, this.panel.rect.height / 2f, 0f), 0.3f, false);
	}

	public UIToolObject.UISkinInfo GetRandomSkin(List<string> banned = null)
	{
		// Random.Range with ints excludes the upper bound, so each tool in allTools can be picked.
		// The banned list is passed on to that tool's own GetRandomSkin.
		return this.allTools[UnityEngine.Random.Range(0, this.allTools.Count)].GetRandomSkin(banned);
	}

	public void UnlockSkin(ISkin skin, bool markAsNew = true)
	{
		UIToolHandler handler = this.toolSkinHandlers.Find((UIToolHandler x) => x.toolInfo.name == skin.GetID() && x.skinIndex == skin.GetSkinID());
		handler.unlocked = true;
		if (markAsNew)
		{
			this.MarkAsNew(handler.toolInfo);
		}
		this.SaveData();
	}

	public void UnlockSkin(string skin, bool marker)
	{
		// Matches the handler whose upgrade at its skinIndex is the entry that GetSkin returns for
		// this name.
		UIToolHandler handler = this.toolSkinHandlers.Find((UIToolHandler x) => x.toolInfo.GetSkin(skin) == x.toolInfo.toolUpgrades[x.skinIndex]);
		handler.unlocked = true;
		if (marker)
		{
			this.MarkAsNew(handler.toolInfo);
		}
		this.SaveData();
	}

	public void MarkAsNew(UIToolObject tool)
	{
		// newSkins holds tool names, so each tool is listed at most once, and the marker is shown
		// only when a name is added.
		if (!SkinSelection.newSkins.Contains(tool.name))
		{
			SkinSelection.newSkins.Add(tool.name);
			this.newToolMarker.gameObject.SetActive(true);
		}
	}

	public void SelectSkin(ISkin skin)
	{
		this.SelectSkin(skin.GetID(), skin.GetSkinID());
	}

	public void SelectSkin(UIToolHandler handler, int skinIndex)
	{
		this.SelectSkin(handler.toolInfo.name, skinIndex);
	}

	public void SelectSkin(string skinName)
	{
		// Takes the first skin handler for that tool name and selects its skinIndex.
		UIToolHandler handler = this.toolSkinHandlers.Find((UIToolHandler x) => x.toolInfo.name == skinName);
		this.SelectSkin(skinName, handler.skinIndex);
	}

	public void SelectSkin(string toolName, int skinIndex)
	{
		this.GetTool(toolName).SelectTool(skinIndex);
	}

	public void BackToTools()
	{
		// Takes cell 0's position, raises it by the panel height, converts it from the panel
		// parent's local space to world space, then lowers it by half the height.
		Vector2 position = UICells.manager.GetPosition(0, out var _) + new Vector2(0f, this.panel.rect.height);
		position = this.panel.parent.TransformPoint(position);
		position -= new Vector2(0f, this.panel.rect.height / 2f);
		this.panel.DOMove(position, 0.3f, false);
	}

	public void SaveData()
	{
		// Builds arrays that line up by tool position. Skin flags are read from each tool's
		// toolUpgrades, not from the skin handlers.
		int[] toolIndexes = new int[this.allTools.Count];
		bool[] toolUnlocked = new bool[this.allTools.Count];
		bool[][] skinUnlocked = new bool[this.allTools.Count][];
		for (int i = 0; i < this.allTools.Count; i++)
		{
			toolIndexes[i] = this.allTools[i].index;
			// Assumes toolsHandlers[i] belongs to allTools[i].
			toolUnlocked[i] = this.toolsHandlers[i].unlocked;
			skinUnlocked[i] = new bool[this.allTools[i].toolUpgrades.Count];
			for (int j = 0; j < this.allTools[i].toolUpgrades.Count; j++)
			{
				skinUnlocked[i][j] = this.allTools[i].toolUpgrades[j].unlocked;
			}
		}
		SaveHandler.manager.data.toolIndex = toolIndexes;
		SaveHandler.manager.data.toolUnlocked = toolUnlocked;
		SaveHandler.manager.data.toolSkinUnlocked = skinUnlocked;
		SaveHandler.manager.Save();
	}

	public void LoadData()
	{
		bool[] toolUnlocked = SaveHandler.manager.data.toolUnlocked;
		bool[][] toolSkinUnlocked = SaveHandler.manager.data.toolSkinUnlocked;
		// Without saved skin data, the defaults stay and the tool flags are not read either.
		if (toolSkinUnlocked == null || toolSkinUnlocked.Length == 0)
		{
			return;
		}
		for (int i = 0; i < this.allTools.Count; i++)
		{
			// Loading only turns flags on: a handler that is already unlocked stays unlocked even
			// if the save says false.
			if (this.toolsHandlers[i].unlocked)
			{
				continue;
			}
			this.toolsHandlers[i].unlocked = toolUnlocked[i];
		}
		for (int j = 0; j < this.allTools.Count; j++)
		{
			for (int k = 0; k < this.allTools[j].toolUpgrades.Count; k++)
			{
				// Searches for the skin handler of tool j at skin index k. A missing pair gives
				// null.
				UIToolHandler skinHandler = this.toolSkinHandlers.Find((UIToolHandler x) => x.toolInfo.name == this.allTools[j].name && x.skinIndex == k);
				if (skinHandler.unlocked)
				{
					continue;
				}
				skinHandler.unlocked = toolSkinUnlocked[j][k];
			}
		}
	}

	public override void Show()
	{
		base.Show();
		Vector2 position = UICells.manager.GetPosition(0, out var _);
		// SetUpdate(true) lets the tween run on unscaled time, so it still moves while
		// Time.timeScale is zero.
		this.toolsGroup.GetComponent<RectTransform>().DOMoveX(position.x, 0.3f, false).SetUpdate(true);
	}

	public override void Hide()
	{
		// Slides the group off to x = 4000. The screen switches to Playing only after the tween
		// completes.
		this.toolsGroup.GetComponent<RectTransform>().DOMoveX(4000f, 0.3f, false).SetUpdate(true).OnComplete(delegate()
		{
			UIManager.instance.ToggleScreen(ScreenState.Playing);
		});
	}

	public void CheckNewSkins()
	{
		// The marker stays visible while any new skin names remain.
		this.newToolMarker.gameObject.SetActive(SkinSelection.newSkins.Count > 0);
	}

	public GameObject toolHandlerPrefab;

	public GameObject skinHandlerPrefab;

	public List<UIToolObject> allTools;

	public RectTransform[] pages;

	public RectTransform[] skinPages;

	public CanvasGroup toolsGroup;

	public CanvasGroup choseSkinGroup;

	public RectTransform panel;

	public TextMeshProUGUI toolNameText;

	public List<UIToolHandler> toolSkinHandlers;

	private List<UIToolHandler> toolsHandlers;

	public RectTransform newToolMarker;

	private int totalTools;

	private int totalPages;
}
