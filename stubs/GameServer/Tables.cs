// Stand-in for the game's servers: the game's data tables (src/Resources/Table), read as the client ships them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// A table is tab-separated: '#' lines are comments, the first other line names the columns; a
	/// list value is '|'-separated. A stage is keyed "Act_Dungeon_Difficulty" with the difficulty's
	/// number (the tables may name it: EASY ...).
	/// </summary>
	public static class Tables
	{
		private static readonly string[] Difficulties = { "EASY", "NORMAL", "HARD", "NIGHTMARE", "HELL" };
		private static readonly Dictionary<string, List<Dictionary<string, string>>> Read = new Dictionary<string, List<Dictionary<string, string>>>();

		public static List<Dictionary<string, string>> Rows(string table)
		{
			lock (Read)
			{
				List<Dictionary<string, string>> rows;
				if (Read.TryGetValue(table, out rows))
					return rows;
				string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Table", table + ".txt"))
					.Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).ToArray();
				string[] columns = lines[0].Split('\t');
				rows = lines.Skip(1).Select(l =>
				{
					string[] cells = l.Split('\t');
					Dictionary<string, string> row = new Dictionary<string, string>();
					for (int i = 0; i < columns.Length; i++)
						row[columns[i]] = i < cells.Length ? cells[i] : string.Empty;
					return row;
				}).ToList();
				Read[table] = rows;
				return rows;
			}
		}

		public static int Int(Dictionary<string, string> row, string column)
		{
			return int.Parse(row[column]);
		}

		public static double[] Numbers(Dictionary<string, string> row, string column)
		{
			return row[column].Length == 0 ? new double[0] : row[column].Split('|').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		}

		public static int Difficulty(string value)
		{
			int index = Array.IndexOf(Difficulties, value.ToUpperInvariant());
			return index >= 0 ? index : int.Parse(value);
		}

		/// <summary>"Act_Dungeon_Difficulty" of a stage's row.</summary>
		public static string StageKey(Dictionary<string, string> row)
		{
			return row["ActID"] + "_" + row["DungeonID"] + "_" + Difficulty(row["Difficulty"]);
		}

		/// <summary>The rows of a table that belong to a stage, in table order.</summary>
		public static List<Dictionary<string, string>> StageRows(string table, string stageKey)
		{
			return Rows(table).Where(r => StageKey(r) == stageKey).ToList();
		}

		public static double Constant(string name, int index)
		{
			return Numbers(Rows("Constant").First(r => r["Name"] == name), "Value")[index];
		}
	}
}
