// Stand-in for NGUI's layout classes and helpers (the library is not shipped): UIGrid lays out its children; UIScrollView and UIDragScrollView keep their drag state; NGUITools and NGUIMath.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places a grid's children in cells, shifted by a pivot offset from NGUIMath, once in Start and
/// again in the Update after repositionNow is set, then disables itself; UIDragScrollView passes
/// press and drag messages to the nearest UIScrollView above it, which only tracks a drag's start
/// and end.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;
	bool mReposition;

	/// <summary>Set to lay the grid out on its next Update.</summary>
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); enabled = false; }
	protected virtual void Update() { if (mReposition) Reposition(); enabled = false; }

	/// <summary>The children to lay out (the active ones when hideInactive), in sorted order or else in sibling order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		Comparison<Transform> cmp = null;
		if (sorting == Sorting.Alphabetic) cmp = (a, b) => string.CompareOrdinal(a.name, b.name);
		else if (sorting == Sorting.Horizontal) cmp = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x);
		else if (sorting == Sorting.Vertical) cmp = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y);
		else if (sorting == Sorting.Custom) cmp = onCustomSort;
		if (cmp != null) list = StableSort(list, cmp);
		return list;
	}

	/// <summary>
	/// Ties fall back on the original index, so children the comparison calls equal keep sibling
	/// order; NGUI sorts with List.Sort, which is not stable.
	/// </summary>
	static List<Transform> StableSort(List<Transform> list, Comparison<Transform> cmp)
	{
		List<KeyValuePair<int, Transform>> keyed = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < list.Count; i++) keyed.Add(new KeyValuePair<int, Transform>(i, list[i]));
		keyed.Sort((a, b) => { int c = cmp(a.Value, b.Value); return c != 0 ? c : a.Key.CompareTo(b.Key); });
		return keyed.ConvertAll(k => k.Value);
	}

	/// <summary>Places the children cell by cell, maxPerLine a line (0: one line), then shifts them by the pivot.</summary>
	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (Transform t in list)
		{
			Vector3 pos = t.localPosition;
			pos = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, pos.z)
				: new Vector3(cellWidth * y, -cellHeight * x, pos.z);
			t.localPosition = pos;
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx = arrangement == Arrangement.Horizontal ? Mathf.Lerp(0f, maxX * cellWidth, po.x) : Mathf.Lerp(0f, maxY * cellWidth, po.x);
			float fy = arrangement == Arrangement.Horizontal ? Mathf.Lerp(-maxY * cellHeight, 0f, po.y) : Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
			foreach (Transform t in list) t.localPosition -= new Vector3(fx, fy, 0f);
		}
		if (onReposition != null) onReposition();
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	/// <summary>How far the content is scrolled, 0..1 on each axis (0,0 is the start).</summary>
	public Vector2 dragAmount;
	bool mDragStarted;

	/// <summary>
	/// Only stores the clamped amounts and ignores updateScrollbars, unlike NGUI, where this moves
	/// the panel's content.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		dragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
	}

	public void ResetPosition() { SetDragAmount(0f, 0f, false); }

	public void Press(bool pressed)
	{
		if (pressed || !mDragStarted) return;
		mDragStarted = false;
		if (onDragFinished != null) onDragFinished();
	}

	public void Drag()
	{
		if (mDragStarted) return;
		mDragStarted = true;
		if (onDragStarted != null) onDragStarted();
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	protected virtual void Start() { if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject); }
	protected virtual void OnPress(bool pressed) { if (scrollView != null) scrollView.Press(pressed); }
	protected virtual void OnDrag(Vector2 delta) { if (scrollView != null) scrollView.Drag(); }
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	/// <summary>The component on the object or the nearest of its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// The new object keeps its world position under the parent, unlike NGUI, which zeroes its
	/// local position and rotation and sets scale one.
	/// </summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null) { go.transform.parent = parent.transform; go.layer = parent.layer; }
		return go;
	}

	/// <summary>A copy of the prefab put under the parent, at its origin, with scale one.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject) ((GameObject)obj).transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	/// <summary>The top-most object above this one.</summary>
	public static GameObject GetRoot(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject;
	}

	/// <summary>
	/// Does nothing in this stub, unlike NGUI, which tells the widgets under the object that their
	/// parent changed.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go) { }
}

public static class NGUIMath
{
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>Bounds of the enabled widgets on active objects under trans (itself included), in trans's local space; rotation is ignored.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled || !w.gameObject.activeInHierarchy) continue;
			Vector2 po = GetPivotOffset(w.pivot);
			Vector3 a = new Vector3(-po.x * w.width, -po.y * w.height, 0f);
			Vector3 b = a + new Vector3(w.width, w.height, 0f);
			for (Transform t = w.transform; t != trans && t != null; t = t.parent)
			{
				a = t.localPosition + Vector3.Scale(t.localScale, a);
				b = t.localPosition + Vector3.Scale(t.localScale, b);
			}
			Vector3 lo = Vector3.Min(a, b), hi = Vector3.Max(a, b);
			if (!any) { min = lo; max = hi; any = true; }
			else { min = Vector3.Min(min, lo); max = Vector3.Max(max, hi); }
		}
		Bounds bounds = new Bounds((min + max) * 0.5f, Vector3.zero);
		bounds.size = max - min;
		return bounds;
	}
}
