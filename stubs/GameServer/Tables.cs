// Stand-in for the game's servers: the data tables they answer by, read from the client's own table files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// The client's tab-separated tables (src/Resources/Table, copied beside the server as Table/):
	/// each row a dictionary from column name to cell.
	/// </summary>
	public static class Tables
	{
		public static List<Dictionary<string, string>> Read(string name)
		{
			string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Table", name + ".txt"))
				.Where(line => line.Trim().Length > 0 && !line.StartsWith("#")).ToArray();
			string[] header = lines[0].Split('\t');
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			foreach (string line in lines.Skip(1))
			{
				string[] cells = line.Split('\t');
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int i = 0; i < header.Length; i++)
					row[header[i]] = i < cells.Length ? cells[i] : string.Empty;
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>The first row whose column holds value; null when none does.</summary>
		public static Dictionary<string, string> Find(string name, string column, object value)
		{
			return Read(name).FirstOrDefault(row => row[column] == value.ToString());
		}
	}
}
