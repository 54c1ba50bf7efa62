using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The game's tables. Every table is a tab-separated text file in Resources/Table with a header
	/// row of field names; the first use of Singleton&lt;BaseData&gt;.Instance loads them all once.
	/// </summary>
	public partial class BaseData : Singleton<BaseData>
	{
		public BaseData()
		{
			LoadCharacterTables();
			LoadDungeonTables();
			LoadItemTables();
			LoadLobbyTables();
		}

		/// <summary>
		/// Reads Resources/Table/&lt;name&gt;.txt into rows of T. Columns map to public fields of the
		/// same name; arrays are '|'-separated, enums take a member name or number, an empty cell
		/// leaves the default (an empty string or array). Lines starting with '#' are comments.
		/// </summary>
		public static List<T> ReadTable<T>(string name) where T : new()
		{
			List<T> rows = new List<T>();
			TextAsset asset = Resources.Load<TextAsset>("Table/" + name);
			if (asset == null)
			{
				Debug.LogError("BaseData: table " + name + " not found");
				return rows;
			}

			FieldInfo[] columns = null;
			foreach (string rawLine in asset.text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.Length == 0 || line[0] == '#')
					continue;

				string[] cells = line.Split('\t');
				if (columns == null)
				{
					columns = new FieldInfo[cells.Length];
					for (int i = 0; i < cells.Length; i++)
					{
						columns[i] = typeof(T).GetField(cells[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
						if (columns[i] == null)
							throw new FormatException("BaseData: table " + name + " has unknown column " + cells[i]);
					}
					continue;
				}

				T row = new T();
				for (int i = 0; i < columns.Length; i++)
				{
					object value = ParseCell(columns[i].FieldType, i < cells.Length ? cells[i].Trim() : string.Empty);
					if (value != null)
						columns[i].SetValue(row, value);
				}
				rows.Add(row);
			}
			return rows;
		}

		private static object ParseCell(Type type, string cell)
		{
			if (type == typeof(string))
				return cell;
			if (type.IsArray)
			{
				Type elementType = type.GetElementType();
				string[] parts = cell.Length == 0 ? new string[0] : cell.Split('|');
				Array array = Array.CreateInstance(elementType, parts.Length);
				for (int i = 0; i < parts.Length; i++)
					array.SetValue(ParseCell(elementType, parts[i].Trim()), i);
				return array;
			}
			if (cell.Length == 0)
				return null;
			if (type.IsEnum)
				return Enum.Parse(type, cell);
			return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
		}

		private static Dictionary<TKey, TRow> ToDic<TKey, TRow>(List<TRow> rows, Func<TRow, TKey> key)
		{
			Dictionary<TKey, TRow> dic = new Dictionary<TKey, TRow>();
			foreach (TRow row in rows)
				dic[key(row)] = row;
			return dic;
		}

		private static TRow Find<TKey, TRow>(Dictionary<TKey, TRow> dic, TKey key) where TRow : class
		{
			TRow row;
			return dic.TryGetValue(key, out row) ? row : null;
		}
	}
}
