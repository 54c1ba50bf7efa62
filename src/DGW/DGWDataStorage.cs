using System.Collections.Generic;
using UnityEngine;

namespace DGW
{
	/// <summary>
	/// The string table behind _Lang.Str: Resources/Table/String.txt, one "id TAB text" a line
	/// ("\n" in a text is a line break). An id the table lacks shows as "#id".
	/// </summary>
	public class DGWDataStorage
	{
		/// <summary>Common texts, by their string ids.</summary>
		public enum eCOM { YES = 90001, NO = 90002, CHARACTER_GENIUS = 90003 }

		private static Dictionary<int, string> _strings;

		public static string Str(int id)
		{
			if (_strings == null)
				_strings = Load();
			string text;
			return _strings.TryGetValue(id, out text) ? text : "#" + id;
		}

		public static string Str(eCOM id)
		{
			return Str((int)id);
		}

		private static Dictionary<int, string> Load()
		{
			Dictionary<int, string> strings = new Dictionary<int, string>();
			TextAsset asset = Resources.Load<TextAsset>("Table/String");
			if (asset == null)
			{
				Debug.LogError("DGWDataStorage: Table/String not found");
				return strings;
			}
			foreach (string rawLine in asset.text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				int tab = line.IndexOf('\t');
				if (line.Length == 0 || line[0] == '#' || tab < 0)
					continue;
				strings[int.Parse(line.Substring(0, tab))] = line.Substring(tab + 1).Replace("\\n", "\n");
			}
			return strings;
		}
	}
}
