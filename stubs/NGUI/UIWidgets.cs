// Stand-in for NGUI's widgets (the library is not shipped): UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot, UIAtlas, UIFont hold their state; nothing is drawn.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	/// <summary>Where a widget's art comes from; Invalid means "not from what the prefab serialized".</summary>
	public enum GetResourceFrom { Invalid, Resources, AssetBundle }

	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }
	public virtual int width { get { return mWidth; } set { mWidth = value; } }
	public virtual int height { get { return mHeight; } set { mHeight = value; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }
	/// <summary>The widget's size as one value (width, height).</summary>
	public Vector2 Size
	{
		get { return localSize; }
		set { width = Mathf.RoundToInt(value.x); height = Mathf.RoundToInt(value.y); }
	}
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	static readonly Regex BBCode = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisu]|/?sub|/?sup|/?url(?:=[^\]]*)?|c|/c)\]");
	static readonly Regex Url = new Regex(@"\[url=([^\]]*)\]");

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	public Color effectColor = Color.black;
	public Font trueTypeFont = new Font();
	public UIFont bitmapFont;
	Vector2 mPrinted;

	public string text { get { return mText; } set { mText = value ?? ""; Measure(); } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; Measure(); } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; Measure(); } }
	public override int width { get { return mWidth; } set { mWidth = value; Measure(); } }
	/// <summary>Size of the text as laid out: half the font size a Latin character, a full one other characters, wrapped at the width unless the label resizes freely.</summary>
	public Vector2 printedSize { get { Measure(); return mPrinted; } }

	void Measure()
	{
		string[] lines = BBCode.Replace(mText, "").Split('\n');
		float widest = 0f;
		int rows = 0;
		foreach (string line in lines)
		{
			float w = 0f;
			foreach (char c in line) w += CharWidth(c);
			bool wrap = mOverflow != Overflow.ResizeFreely && mWidth > 0 && w > mWidth;
			rows += wrap ? Mathf.CeilToInt(w / mWidth) : 1;
			widest = Mathf.Max(widest, wrap ? mWidth : w);
		}
		mPrinted = new Vector2(widest, rows * mFontSize);
		if (mOverflow == Overflow.ResizeFreely) { mWidth = Mathf.CeilToInt(widest); mHeight = Mathf.CeilToInt(mPrinted.y); }
		else if (mOverflow == Overflow.ResizeHeight) mHeight = Mathf.CeilToInt(mPrinted.y);
	}

	/// <summary>Runs the action once the label's font resource is filled in; the stand-in's font is always there, so it runs now.</summary>
	public void DoActionAfterFillResource(Action action)
	{
		if (action != null) action();
	}

	float CharWidth(char c) { return c < 0x80 ? mFontSize * 0.5f : mFontSize; }

	/// <summary>
	/// The url of the [url=...] link under the point. The text is laid out on one line from the
	/// label's origin, each character as wide as printedSize counts it.
	/// </summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		float x = transform.InverseTransformPoint(worldPos).x, right = 0f;
		string url = null;
		for (int i = 0; i < mText.Length; i++)
		{
			Match tag = BBCode.Match(mText, i);
			if (tag.Success && tag.Index == i)
			{
				Match link = Url.Match(tag.Value);
				url = link.Success ? link.Groups[1].Value : tag.Value == "[/url]" ? null : url;
				i += tag.Length - 1;
				continue;
			}
			right += CharWidth(mText[i]);
			if (x >= 0f && x < right) return url;
		}
		return null;
	}

	/// <summary>For the host: the point over the middle of the first character of that printed text (markup left out), laid out as GetUrlAtPosition reads it; null when the label does not show it.</summary>
	public Vector3? PointOver(string printed)
	{
		string shown = BBCode.Replace(mText, "");
		int at = string.IsNullOrEmpty(printed) ? -1 : shown.IndexOf(printed, StringComparison.Ordinal);
		if (at < 0) return null;
		float x = CharWidth(shown[at]) * 0.5f;
		for (int i = 0; i < at; i++) x += CharWidth(shown[i]);
		return transform.TransformPoint(new Vector3(x, 0f, 0f));
	}
}

public class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
	public GetResourceFrom ResSource = GetResourceFrom.Resources;
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public void MakePixelPerfect()
	{
		if (mTexture != null && mTexture.width > 0 && mTexture.height > 0) { width = mTexture.width; height = mTexture.height; }
	}

	/// <summary>Clears the texture the prefab serialized, before a new one is assigned.</summary>
	public void RemoveSerializedInfo()
	{
		mTexture = null;
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	public int depth;
	public Vector4 baseClipRegion;
	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public class UIRoot : MonoBehaviour
{
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}
