// Stand-in for NGUI's controls (the library is not shipped): UIButton, UIButtonColor, UIButtonMessage, UIToggle, UIInput, UIProgressBar, UISlider keep their state and answer NGUI's event messages.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	[SerializeField] Color mDefaultColor;
	[SerializeField] bool mInitDone;

	UIWidget target { get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UIWidget>(); } }

	/// <summary>The target widget's own colour, taken the first time it is needed.</summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone) { mInitDone = true; mDefaultColor = target != null ? target.color : Color.white; }
			return mDefaultColor;
		}
		set { mInitDone = true; mDefaultColor = value; }
	}

	/// <summary>Tints the target widget with its normal or the disabled colour.</summary>
	protected void SetColor(bool normal)
	{
		Color c = normal ? defaultColor : disabledColor;
		if (target != null) target.color = c;
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Clickable when the component and its collider are enabled; setting it switches the collider (or the component when there is none) and the colour, as NGUI does.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value; else enabled = value;
			SetColor(value);
		}
	}

	/// <summary>Shows the button as usable or greyed out (and the label with it) without changing whether it takes clicks.</summary>
	public void UpdateButtonColor(bool isEnable, UILabel label = null)
	{
		SetColor(isEnable);
		if (label != null) label.color = isEnable ? defaultColor : disabledColor;
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	protected virtual void OnClick() { if (trigger == Trigger.OnClick) Send(); }
	protected virtual void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public UIWidget activeSprite;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	/// <summary>NGUI's older way to hear a change: functionName(bool) is sent to eventReceiver.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	bool mIsActive = true;
	bool mStarted;

	/// <summary>Before Start only the starting state is kept; in a group, a toggle is turned off only by turning another on, unless optionCanBeNone.</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value, true);
		}
	}

	protected virtual void OnEnable() { list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		// As NGUI does, the starting state is announced like a change.
		Set(startsActive, true);
	}

	protected virtual void OnClick()
	{
		if (enabled) value = !value;
	}

	void Set(bool state, bool notify)
	{
		if (!mStarted) { mIsActive = startsActive = state; return; }
		if (mIsActive == state) return;
		if (group != 0 && state)
			foreach (UIToggle t in list.ToArray())
				if (t != this && t != null && t.group == group) t.Set(false, true);
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (notify && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mIsActive, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public string defaultText = "";
	public int characterLimit;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	protected virtual void Awake()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label != null && string.IsNullOrEmpty(defaultText)) defaultText = label.text;
	}

	/// <summary>The text typed; cut to characterLimit, shown on the label (the default text when empty), and onChange runs when it changes.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) return;
			mValue = v;
			if (label != null) label.text = v.Length > 0 ? v : defaultText;
			if (current == null)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (selection == this) UICamera.selectedObject = null;
		}
	}

	protected virtual void OnSelect(bool isSelected)
	{
		if (isSelected) selection = this;
		else if (selection == this) selection = null;
	}

	/// <summary>Hands the typed text to onSubmit, with UIInput.current set during the call.</summary>
	public void Submit()
	{
		if (current != null || !gameObject.activeInHierarchy) return;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = null; }
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (current == null)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}
}

public class UISlider : UIProgressBar
{
}
