// Stand-in for NGUI's UICamera and UIEventListener (the library is not shipped): events reach objects by SendMessage, as NGUI sends them; nothing is raycast.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
	}

	public static List<UICamera> list = new List<UICamera>();
	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static GameObject hoveredObject;
	public static RaycastHit lastHit;
	static GameObject mSelected;

	protected virtual void OnEnable() { list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }

	/// <summary>The object that has the input focus; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected != null ? mSelected : null; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	/// <summary>Sends the event to the object as NGUI does: a message that needs no receiver, from the first UI camera.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		UICamera prev = current;
		if (current == null) current = list.Find(c => c != null);
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		current = prev;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onSubmit, onClick;
	public BoolDelegate onPress, onSelect;
	public VectorDelegate onDrag;

	protected virtual void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
	protected virtual void OnClick() { if (onClick != null) onClick(gameObject); }
	protected virtual void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	protected virtual void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	protected virtual void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}
