using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The game's scrolling list. Its rows are the children of its child "Grid" (a UIGrid): the first
	/// child is the row every other row is copied from. The caller keeps one value row a list index
	/// (SetValue); Initialize, Sort, Filtering and Refresh lay the shown rows out again, in order, and
	/// hand each to the function given to SetFunc with its child index and its values.
	/// Column numbers (Sort, Filtering, RemoveObject) are 0-based indices into a row's values; a
	/// negative one sorts that column descending. A position of -2 keeps the current one.
	/// </summary>
	public class UIDynamicDragPanel : MonoBehaviour
	{
		public delegate void SetItemFunc(int index, object[] param);

		private const float KEEP_POSITION = -2f;

		private readonly SortedDictionary<int, List<object>> _values = new SortedDictionary<int, List<object>>();
		private List<List<object>> _order = new List<List<object>>();
		private Predicate<List<object>> _filter;
		private int[] _sortColumns = new int[0];
		private SetItemFunc _setItem;
		private SetItemFunc _clearItem;
		private UIGrid _grid;
		private GameObject _template;

		/// <summary>
		/// The scroll position the list was last laid out at.
		/// </summary>
		public float CurrPage { get; private set; }

		/// <summary>
		/// setItem fills a shown row; clearItem, when given, is told of each row left without a value.
		/// </summary>
		public void SetFunc(SetItemFunc setItem, SetItemFunc clearItem = null)
		{
			_setItem = setItem;
			_clearItem = clearItem;
		}

		public void SetValue(int index, params object[] values)
		{
			_values[index] = new List<object>(values);
		}

		public void ClearValue()
		{
			_values.Clear();
			_order.Clear();
		}

		/// <summary>
		/// The values of the first row that match finds, as stored: a change to them shows at the next
		/// Refresh. Null when none does.
		/// </summary>
		public List<object> GetParam(Predicate<List<object>> match)
		{
			foreach (List<object> row in _values.Values)
			{
				if (match(row))
				{
					return row;
				}
			}
			return null;
		}

		public void Initialize(float position = 0f)
		{
			Layout(position);
		}

		public void Refresh(float position)
		{
			Layout(position);
		}

		public void Sort(float position, params int[] columns)
		{
			_sortColumns = columns;
			Layout(position);
		}

		/// <summary>
		/// Shows only the rows whose value in one of the columns ("1|4": column 1 or column 4) equals
		/// the value given for that column, in the same order; an empty columns string shows all.
		/// </summary>
		public void Filtering(float position, string columns, params object[] values)
		{
			_filter = Matcher(columns, values);
			Layout(position);
		}

		/// <summary>
		/// Drops the rows that match as Filtering matches; Refresh shows the change.
		/// </summary>
		public void RemoveObject(float position, string columns, params object[] values)
		{
			Predicate<List<object>> match = Matcher(columns, values);
			List<int> removed = new List<int>();
			foreach (KeyValuePair<int, List<object>> pair in _values)
			{
				if (match != null && match(pair.Value))
				{
					removed.Add(pair.Key);
				}
			}
			removed.ForEach(index => _values.Remove(index));
			if (position != KEEP_POSITION)
			{
				CurrPage = position;
			}
		}

		private static Predicate<List<object>> Matcher(string columns, object[] values)
		{
			if (string.IsNullOrEmpty(columns))
			{
				return null;
			}
			string[] parts = columns.Split('|');
			return row =>
			{
				for (int i = 0; i < parts.Length && i < values.Length; i++)
				{
					int column = int.Parse(parts[i]);
					if (column < row.Count && Equals(row[column], values[i]))
					{
						return true;
					}
				}
				return false;
			};
		}

		private void Layout(float position)
		{
			if (position != KEEP_POSITION)
			{
				CurrPage = position;
			}
			List<List<object>> rows = new List<List<object>>();
			foreach (List<object> row in _values.Values)
			{
				if (_filter == null || _filter(row))
				{
					rows.Add(row);
				}
			}
			// A stable sort: rows equal in every column keep their list order.
			List<KeyValuePair<int, List<object>>> keyed = new List<KeyValuePair<int, List<object>>>();
			for (int i = 0; i < rows.Count; i++)
			{
				keyed.Add(new KeyValuePair<int, List<object>>(i, rows[i]));
			}
			keyed.Sort((a, b) =>
			{
				int c = CompareRows(a.Value, b.Value);
				return c != 0 ? c : a.Key.CompareTo(b.Key);
			});
			_order = keyed.ConvertAll(pair => pair.Value);

			Transform grid = Grid().transform;
			for (int i = 0; i < _order.Count; i++)
			{
				Transform item = i < grid.childCount ? grid.GetChild(i) : AddRow(grid);
				item.gameObject.SetActive(true);
				if (_setItem != null)
				{
					_setItem(i, _order[i].ToArray());
				}
			}
			for (int i = _order.Count; i < grid.childCount; i++)
			{
				grid.GetChild(i).gameObject.SetActive(false);
				if (_clearItem != null)
				{
					_clearItem(i, null);
				}
			}
			_grid.Reposition();
		}

		private int CompareRows(List<object> a, List<object> b)
		{
			foreach (int key in _sortColumns)
			{
				int column = Math.Abs(key);
				object x = column < a.Count ? a[column] : null;
				object y = column < b.Count ? b[column] : null;
				int c = Comparer<object>.Default.Compare(x, y);
				if (c != 0)
				{
					return key < 0 ? -c : c;
				}
			}
			return 0;
		}

		private UIGrid Grid()
		{
			if (_grid == null)
			{
				Transform child = transform.Find("Grid");
				_grid = child != null ? child.GetComponent<UIGrid>() : GetComponentInChildren<UIGrid>(true);
				_template = _grid.transform.childCount > 0 ? _grid.transform.GetChild(0).gameObject : null;
			}
			return _grid;
		}

		private Transform AddRow(Transform grid)
		{
			GameObject row = (GameObject)Instantiate(_template);
			row.name = _template.name;
			row.transform.SetParent(grid, false);
			return row.transform;
		}
	}
}
