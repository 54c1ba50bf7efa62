// Stand-in for the iTween library (not shipped): a tween component that moves position, scale, rotation or a value to its end over game time, then calls the oncomplete method by name.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only these seven ease types exist here, while the iTween library offers many more, such as
	/// easeInQuad; any other name given as a string throws from Enum.Parse in Launch.
	/// </summary>
	public enum EaseType { linear, spring, easeInOutQuad, easeOutCirc, easeOutExpo, easeInOutExpo, easeInOutBack }
	public enum LoopType { none, loop, pingPong }
	enum Kind { Move, Scale, Rotate, Value }

	Kind kind;
	Hashtable args;
	Vector4 from, to;
	float time = 1f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop = LoopType.none;
	bool isLocal, isColor, stopped;

	/// <summary>Pairs of name and value ("position", v, "time", 1f, ...) in a Hashtable.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
	public static void RotateAdd(GameObject target, Vector3 amount, float time) { RotateAdd(target, Hash("amount", amount, "time", time)); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
	/// <summary>Moves "from" to "to" (float, Vector2/3 or Color) and hands each value to the "onupdate" method.</summary>
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) { t.stopped = true; Destroy(t); }
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind && !old.stopped) { old.stopped = true; Destroy(old); }
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		if (args.Contains("time")) t.time = System.Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.delay = System.Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) t.ease = args["easetype"] is EaseType ? (EaseType)args["easetype"] : (EaseType)System.Enum.Parse(typeof(EaseType), args["easetype"].ToString());
		if (args.Contains("looptype")) t.loop = args["looptype"] is LoopType ? (LoopType)args["looptype"] : (LoopType)System.Enum.Parse(typeof(LoopType), args["looptype"].ToString());
		t.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		if (kind == Kind.Rotate) t.isLocal = true;
		t.Init();
		t.Call("onstart", null);
	}

	void Init()
	{
		if (kind == Kind.Value) { from = ToVector(args["from"]); to = ToVector(args["to"]); isColor = args["from"] is Color; return; }
		from = Current();
		Vector3 end = from;
		object v = args[kind == Kind.Move ? "position" : kind == Kind.Scale ? "scale" : "amount"];
		if (v is Transform) end = kind == Kind.Move ? (isLocal ? ((Transform)v).localPosition : ((Transform)v).position) : ((Transform)v).localScale;
		else if (v is Vector3) end = kind == Kind.Rotate ? (Vector3)from + (Vector3)v : (Vector3)v;
		if (args.Contains("x")) end.x = System.Convert.ToSingle(args["x"]) + (kind == Kind.Rotate ? from.x : 0f);
		if (args.Contains("y")) end.y = System.Convert.ToSingle(args["y"]) + (kind == Kind.Rotate ? from.y : 0f);
		if (args.Contains("z")) end.z = System.Convert.ToSingle(args["z"]) + (kind == Kind.Rotate ? from.z : 0f);
		to = end;
	}

	/// <summary>
	/// iTween's ValueTo also tweens a Rect; this stub knows only Color, Vector3, Vector2 and
	/// numbers, and hands anything else to Convert.ToSingle.
	/// </summary>
	static Vector4 ToVector(object o)
	{
		if (o is Color) { Color c = (Color)o; return new Vector4(c.r, c.g, c.b, c.a); }
		if (o is Vector3) return (Vector3)o;
		if (o is Vector2) return (Vector2)o;
		return new Vector4(System.Convert.ToSingle(o), 0f, 0f, 0f);
	}

	Vector3 Current()
	{
		if (kind == Kind.Scale) return transform.localScale;
		if (kind == Kind.Rotate) return transform.localEulerAngles;
		return isLocal ? transform.localPosition : transform.position;
	}

	void Apply(Vector4 v)
	{
		if (kind == Kind.Move) { if (isLocal) transform.localPosition = v; else transform.position = v; }
		else if (kind == Kind.Scale) transform.localScale = v;
		else if (kind == Kind.Rotate) transform.localEulerAngles = v;
		else
		{
			object value = args["from"] is float || args["from"] is int || args["from"] is double ? (object)v.x
				: isColor ? (object)new Color(v.x, v.y, v.z, v.w) : args["from"] is Vector2 ? (object)(Vector2)v : (Vector3)v;
			Call("onupdate", value);
		}
	}

	protected virtual void Update()
	{
		if (stopped) return;
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		float p = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(from + (to - from) * Ease(p));
		if (p < 1f) return;
		if (loop == LoopType.none) { stopped = true; Call("oncomplete", null); Destroy(this); return; }
		elapsed = delay;
		if (loop == LoopType.pingPong) { Vector4 f = from; from = to; to = f; }
	}

	/// <summary>SendMessage of the method named by args[key] to args[key + "target"] or to this object.</summary>
	void Call(string key, object param)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args[key + "target"] as GameObject;
		(target != null ? target : gameObject).SendMessage(method, param ?? args[key + "params"], SendMessageOptions.DontRequireReceiver);
	}

	float Ease(float t)
	{
		switch (ease)
		{
			// This spring curve is not iTween's own formula, so its overshoot differs, though both
			// give 0 at t = 0 and 1 at t = 1.
			case EaseType.spring: return 1f - Mathf.Cos(t * Mathf.PI * 2.5f) * Mathf.Exp(-6f * t) * (1f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			case EaseType.easeInOutBack:
				const float c = 1.70158f * 1.525f;
				return t < 0.5f ? (2f * t) * (2f * t) * ((c + 1f) * 2f * t - c) / 2f
					: ((2f * t - 2f) * (2f * t - 2f) * ((c + 1f) * (2f * t - 2f) + c) + 2f) / 2f;
			default: return t;
		}
	}
}
