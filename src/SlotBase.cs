using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A slot of a list (a hero card ...) built from its numbered parts. It reads them itself on
	/// Awake (or Start), or earlier when its code calls Initialize first. The slot being clicked is
	/// _current while its click is handled.
	/// </summary>
	public class SlotBase : MonoBehaviour
	{
		protected static SlotBase _current;

		protected bool _isInitialize;

		/// <summary>
		/// The slot's numbered parts (see UI.GetUIChildList).
		/// </summary>
		protected Dictionary<int, GameObject> _parts;

		protected void Initialize()
		{
			_isInitialize = true;
			_parts = UI.GetUIChildList<GameObject>(gameObject);
			OnInitialize();
		}

		protected virtual void OnInitialize()
		{
		}

		/// <summary>
		/// Shows the slot as selected or not.
		/// </summary>
		protected virtual void OnSelectSlot(bool isSelect)
		{
		}

		/// <summary>
		/// A slot made and filled in the same frame (a list row, a deck card) has its parts before
		/// its first SetData; a copy of a slot reads its own.
		/// </summary>
		protected virtual void Awake()
		{
			Initialize();
		}

		protected virtual void Start()
		{
			if (!_isInitialize)
			{
				Initialize();
			}
		}

		protected virtual void OnClick()
		{
			_current = this;
		}
	}
}
