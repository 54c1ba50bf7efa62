// Stand-in for Unity's player (the engine is not rebuilt): starts the build's first scene and runs the player's commands (tree, click, type, key, wait, background, quit) against the running game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class Commands
	{
		public const string UIRootName = "UI Root (2D)";
		/// <summary>Game time of one frame.</summary>
		public static float FrameTime = 1f / 30f;
		/// <summary>Game time run after each command, so that its messages and clicks take effect.</summary>
		public static float SettleTime = 0.1f;
		/// <summary>True once `quit` ran or the game called Application.Quit.</summary>
		public static bool Quit { get { return quitCommand || EngineHost.QuitRequested; } }
		static bool quitCommand;

		/// <summary>The build's scene list: ProjectSettings/EditorBuildSettings.txt beside the program, one scene name a line.</summary>
		public static string[] ReadSceneList()
		{
			string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "EditorBuildSettings.txt");
			return File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray();
		}

		/// <summary>Loads the game's code, starts scene 0 of the scene list (the build's own when null) and lets it settle for half a second.</summary>
		public static void Boot(string[] sceneNames = null)
		{
			quitCommand = false;
			try { Assembly.Load(new AssemblyName("Game")); }
			catch (FileNotFoundException) { }
			EngineHost.Boot(sceneNames ?? ReadSceneList());
			EngineHost.Run(0.5f, FrameTime);
		}

		/// <summary>Runs one command line and returns what it prints (null for blank and comment lines and for quit).</summary>
		public static string Run(string line)
		{
			line = (line ?? "").Trim();
			if (line.Length == 0 || line.StartsWith("#")) return null;
			int cut = line.IndexOfAny(new[] { ' ', '\t' });
			string cmd = cut < 0 ? line : line.Substring(0, cut);
			string rest = cut < 0 ? "" : line.Substring(cut + 1).Trim();
			try
			{
				switch (cmd)
				{
					case "tree": return Tree(rest);
					case "click": return Settle(Click(rest));
					case "type": return Settle(Type(rest));
					case "key": return Settle(Key(rest));
					case "wait": return Wait(rest);
					case "background": return Settle(Background());
					case "quit": quitCommand = true; return null;
					default: return "error: unknown command " + cmd;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				return "error: " + e.GetType().Name + ": " + e.Message;
			}
		}

		static string Settle(string output)
		{
			EngineHost.Run(SettleTime, FrameTime);
			return output;
		}

		static string Wait(string arg)
		{
			float seconds;
			if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f) return "error: bad seconds " + arg;
			EngineHost.Run(seconds, FrameTime);
			return "ok";
		}

		/// <summary>The device sends the app to the background and brings it back: what the game logged while it was away (the reminders it scheduled), then ok.</summary>
		static string Background()
		{
			StringBuilder logged = new StringBuilder();
			Action<string> keep = line => logged.Append(line).Append('\n');
			EngineHost.Log += keep;
			try { EngineHost.Pause(true); }
			finally { EngineHost.Log -= keep; }
			EngineHost.Pause(false);
			return logged.Append("ok").ToString();
		}

		static string Key(string arg)
		{
			KeyCode key;
			if (!Enum.TryParse(arg, true, out key) || !Enum.IsDefined(typeof(KeyCode), key)) return "error: no key " + arg;
			EngineHost.PressKey(key);
			EngineHost.Frame(FrameTime);
			return "ok";
		}

		/// <summary>
		/// Press, release and click as NGUI's UICamera sends them to the object under the pointer;
		/// the pointer is on the object's origin, or with a text on that text of its label.
		/// </summary>
		static string Click(string arg)
		{
			string error;
			GameObject go = Find(TakePath(ref arg), out error);
			if (go == null) return error;
			Collider col = go.GetComponent<Collider>();
			if (col != null && !col.enabled) return "error: disabled " + PathOf(go);
			Vector3? point = arg.Length == 0 ? go.transform.position : go.GetComponentsInChildren<UILabel>().Select(l => l.PointOver(Unquote(arg))).FirstOrDefault(p => p != null);
			if (point == null) return "error: no text " + arg + " on " + PathOf(go);
			UICamera.lastHit = new RaycastHit { point = point.Value };
			UICamera.currentTouchID = -1;
			UICamera.currentTouch = new UICamera.MouseOrTouch { current = go, pressed = go };
			UICamera.hoveredObject = go;
			try
			{
				UICamera.Notify(go, "OnPress", true);
				UICamera.selectedObject = go;
				UICamera.Notify(go, "OnPress", false);
				UICamera.Notify(go, "OnClick", null);
			}
			finally
			{
				UICamera.currentTouch = null;
				UICamera.currentTouchID = -100;
			}
			return "ok";
		}

		/// <summary>Selects the UIInput, fills it and submits it, as typing and pressing Return would.</summary>
		static string Type(string arg)
		{
			string error;
			GameObject go = Find(TakePath(ref arg), out error);
			if (go == null) return error;
			UIInput input = go.GetComponent<UIInput>();
			if (input == null) return "error: no UIInput on " + PathOf(go);
			UICamera.selectedObject = go;
			input.value = Unquote(arg);
			input.Submit();
			UICamera.Notify(go, "OnSubmit", null);
			return "ok";
		}

		// ----- tree -----

		static string Tree(string arg)
		{
			StringBuilder sb = new StringBuilder();
			List<GameObject> tops = new List<GameObject>();
			if (arg.Length > 0)
			{
				string error;
				GameObject go = Find(TakePath(ref arg), out error);
				if (go == null) sb.Append(error).Append('\n');
				else tops.Add(go);
			}
			else
			{
				List<GameObject> roots = EngineHost.RootObjects.Where(r => r != null && r.activeInHierarchy).ToList();
				tops = roots.Where(r => r.name == UIRootName).ToList();
				if (tops.Count != 1) tops = roots.Where(HoldsWidgets).ToList();
			}
			foreach (GameObject go in tops) Print(go.transform, 0, sb);
			return sb.Append('.').ToString();
		}

		static bool HoldsWidgets(GameObject go)
		{
			return go.GetComponentsInChildren<UIRect>().Length > 0 || go.GetComponentsInChildren<UIButtonColor>().Length > 0;
		}

		static void Print(Transform t, int depth, StringBuilder sb)
		{
			if (!t.gameObject.activeInHierarchy) return;
			sb.Append(' ', depth * 2).Append(t.name);
			foreach (Component c in t.GetComponents<Component>()) sb.Append(Describe(c));
			sb.Append('\n');
			for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1, sb);
		}

		/// <summary>What a player sees of a component: a label's text, a sprite's or texture's name, a button and whether it takes clicks, a toggle's, input's or slider's value.</summary>
		static string Describe(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && !b.enabled && !(c is UIButton)) return "";
			if (c is UILabel) return " " + Quote(((UILabel)c).text);
			if (c is UISprite) return " [UISprite" + Name(((UISprite)c).spriteName) + "]";
			if (c is UITexture) { Texture tex = ((UITexture)c).mainTexture; return " [UITexture" + Name(tex != null ? tex.name : null) + "]"; }
			if (c is UIButton) return ((UIButton)c).isEnabled ? " [UIButton]" : " [UIButton disabled]";
			if (c is UIToggle) return ((UIToggle)c).value ? " [UIToggle on]" : " [UIToggle off]";
			if (c is UIInput) return " [UIInput " + Quote(((UIInput)c).value) + "]";
			if (c is UIProgressBar) return " [" + c.GetType().Name + " " + ((UIProgressBar)c).value.ToString("0.###", CultureInfo.InvariantCulture) + "]";
			return "";
		}

		static string Unquote(string s) { return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s; }
		static string Name(string s) { return string.IsNullOrEmpty(s) ? "" : " " + s; }
		static string Quote(string s) { return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\""; }

		// ----- paths -----

		/// <summary>Takes the path off the front of arg: it ends at the first space outside double quotes (the quotes may hold a part or the whole path).</summary>
		static string TakePath(ref string arg)
		{
			bool quoted = false;
			int i = 0;
			for (; i < arg.Length; i++)
			{
				if (arg[i] == '"') quoted = !quoted;
				else if (!quoted && char.IsWhiteSpace(arg[i])) break;
			}
			string path = arg.Substring(0, i);
			arg = arg.Substring(i).Trim();
			return path;
		}

		static List<string> SplitPath(string path)
		{
			return path.Replace("\"", "").Split('/').Where(p => p.Length > 0).ToList();
		}

		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return path;
		}

		/// <summary>The object at the path from a root object or from the UI root (the first active one when names repeat), else the one object whose path ends with it.</summary>
		public static GameObject Find(string path, out string error)
		{
			error = null;
			List<string> parts = SplitPath(path);
			if (parts.Count == 0) { error = "error: no object " + path; return null; }
			List<GameObject> roots = EngineHost.RootObjects.Where(r => r != null).ToList();
			List<GameObject> exact = new List<GameObject>();
			foreach (GameObject r in roots)
			{
				if (r.name == parts[0]) Walk(r.transform, parts, 1, exact);
				if (r.name == UIRootName) Walk(r.transform, parts, 0, exact);
			}
			List<GameObject> found = exact;
			if (found.Count == 0)
			{
				List<GameObject> all = new List<GameObject>();
				foreach (GameObject r in roots) Collect(r.transform, all);
				found = all.Where(go => EndsWith(go, parts)).ToList();
				List<GameObject> active = found.Where(go => go.activeInHierarchy).ToList();
				if (active.Count > 1) { error = "error: ambiguous " + path + ": " + string.Join("; ", active.Select(PathOf)); return null; }
			}
			GameObject hit = found.FirstOrDefault(go => go.activeInHierarchy);
			if (hit != null) return hit;
			error = found.Count > 0 ? "error: inactive " + path : "error: no object " + path;
			return null;
		}

		static void Walk(Transform t, List<string> parts, int index, List<GameObject> result)
		{
			if (index == parts.Count) { if (!result.Contains(t.gameObject)) result.Add(t.gameObject); return; }
			for (int i = 0; i < t.childCount; i++)
				if (Is(t.GetChild(i), parts[index])) Walk(t.GetChild(i), parts, index + 1, result);
		}

		static void Collect(Transform t, List<GameObject> all)
		{
			all.Add(t.gameObject);
			for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), all);
		}

		static bool EndsWith(GameObject go, List<string> parts)
		{
			Transform t = go.transform;
			for (int i = parts.Count - 1; i >= 0; i--, t = t.parent)
				if (t == null || !Is(t, parts[i])) return false;
			return true;
		}

		/// <summary>Whether t is the path's part: its name, or with "name#N" the N-th (from 1) of the children so named.</summary>
		static bool Is(Transform t, string part)
		{
			int hash = part.LastIndexOf('#');
			int nth;
			if (hash <= 0 || !int.TryParse(part.Substring(hash + 1), out nth))
				return t.name == part;
			string name = part.Substring(0, hash);
			if (t.name != name || t.parent == null) return false;
			for (int i = 0, seen = 0; i < t.parent.childCount; i++)
				if (t.parent.GetChild(i).name == name && ++seen == nth) return t.parent.GetChild(i) == t;
			return false;
		}
	}
}
