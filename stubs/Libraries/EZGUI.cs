// Stand-in for the EZ GUI library: labels (SpriteText), a scroll list, list items, a button with input
// delegates and the panel manager. Nothing is drawn; the host's tap calls UIActionBtn.Tap.
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	string _text = "";
	public float characterSize = 1f;

	public string Text { get { return _text; } set { _text = value ?? ""; } }
	public string text { get { return _text; } }
	/// <summary>
	/// GetWidth below gives every character the same width, half the character size; EZ GUI's
	/// SpriteText measures a string by its font's glyph widths.
	/// </summary>
	public void SetCharacterSize(float size) { characterSize = size; }
	/// <summary>Width in world units: each character is half the character size wide.</summary>
	public float GetWidth(string s) { return s.Length * characterSize * 0.5f; }
}

public interface IUIListObject
{
	int Index { get; set; }
	GameObject gameObject { get; }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public int Index { get; set; }
}

public delegate void ItemSnappedDelegate(IUIListObject item);

public class UIScrollList : MonoBehaviour
{
	public GameObject[] sceneItems = new GameObject[0];
	readonly List<IUIListObject> items = new List<IUIListObject>();
	ItemSnappedDelegate snapped;
	IUIListObject target;
	float from, elapsed, duration;

	public int Count { get { return items.Count; } }
	public float ScrollPosition { get; private set; }
	public IUIListObject SnappedItem { get; private set; }

	void Awake()
	{
		foreach (GameObject go in sceneItems)
			items.Add(go.GetComponent<IUIListObject>() ?? go.AddComponent<UIListItemContainer>());
		Renumber();
	}

	public IUIListObject GetItem(int index) { return index >= 0 && index < items.Count ? items[index] : null; }
	public void AddItemSnappedDelegate(ItemSnappedDelegate del) { snapped += del; }
	public void ScrollToItem(int index, float scrollTime) { ScrollToItem(GetItem(index), scrollTime); }

	/// <summary>Moves ScrollPosition to the item over scrollTime (real) seconds, then snaps to it.</summary>
	public void ScrollToItem(IUIListObject item, float scrollTime)
	{
		if (item == null || !items.Contains(item)) return;
		target = item;
		from = ScrollPosition;
		elapsed = 0;
		duration = scrollTime;
		if (scrollTime <= 0) Snap();
	}

	void Update()
	{
		if (target == null) return;
		elapsed += Time.unscaledDeltaTime;
		ScrollPosition = Mathf.Lerp(from, PositionOf(target), elapsed / duration);
		if (elapsed >= duration) Snap();
	}

	void Snap()
	{
		IUIListObject item = target;
		target = null;
		SnappedItem = item;
		ScrollPosition = PositionOf(item);
		if (snapped != null) snapped(item);
	}

	float PositionOf(IUIListObject item) { return items.Count > 1 ? item.Index / (float)(items.Count - 1) : 0; }

	public void RemoveItem(int index, bool destroy) { RemoveItem(GetItem(index), destroy); }

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		if (item == null || !items.Remove(item)) return;
		Renumber();
		if (destroy) Destroy(item.gameObject);
		if (SnappedItem == item) SnappedItem = GetItem(0);
		ScrollPosition = SnappedItem != null ? PositionOf(SnappedItem) : 0;
	}

	void Renumber() { for (int i = 0; i < items.Count; i++) items[i].Index = i; }
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP }
	public INPUT_EVENT evt;
	public Ray ray;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class UIActionBtn : MonoBehaviour
{
	EZInputDelegate inputDelegates;
	public void AddInputDelegate(EZInputDelegate del) { inputDelegates += del; }

	/// <summary>The host's tap at x on the button.</summary>
	public void Tap(float x)
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		ptr.ray.origin = new Vector3(x, 0, 0);
		if (inputDelegates != null) inputDelegates(ref ptr);
	}
}

/// <summary>Its child objects are the panels; after the scene has started only the first stays active.</summary>
public class UIPanelManager : MonoBehaviour
{
	public static UIPanelManager instance;
	bool shown;

	void Awake() { instance = this; }

	void Update()
	{
		if (!shown) HideAllBut(transform.GetChild(0).gameObject);
	}

	void HideAllBut(GameObject panel)
	{
		shown = true;
		for (int i = 0; i < transform.GetChildCount(); i++) {
			GameObject other = transform.GetChild(i).gameObject;
			if (other != panel && other.activeSelf) other.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Panels switch at once here, with no transition; EZ GUI's panel manager plays the panels'
	/// dismiss and bring-in transitions.
	/// </summary>
	public void BringIn(string panelName)
	{
		for (int i = 0; i < transform.GetChildCount(); i++) {
			GameObject panel = transform.GetChild(i).gameObject;
			if (panel.name != panelName) continue;
			HideAllBut(panel);
			panel.SetActiveRecursively(true);
		}
	}
}
