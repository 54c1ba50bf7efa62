using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Lookups of a prefab's numbered parts: a child whose name starts with a number ("01_Button")
	/// is the part with that key (1). Screens read their parts by these keys.
	/// </summary>
	public static class UI
	{
		/// <summary>
		/// The direct children of parent that carry a key, keyed by it: the child itself for
		/// GameObject, its Transform, or its component T (children without T are left out).
		/// </summary>
		public static Dictionary<int, T> GetUIChildList<T>(this GameObject parent) where T : Object
		{
			Dictionary<int, T> list = new Dictionary<int, T>();
			Transform trans = parent.transform;
			for (int i = 0; i < trans.childCount; ++i)
			{
				GameObject child = trans.GetChild(i).gameObject;
				int key = GetKey(child.name);
				T item = GetAs<T>(child);
				if (key >= 0 && item != null)
				{
					list[key] = item;
				}
			}
			return list;
		}

		/// <summary>
		/// Shows grade's stars on one sprite: the sprite's name carries the star count ("star_3",
		/// "equipstar_3" for equipment, "star_awaken_3" or "equipstar_awaken_3" when awakened), it is
		/// starSize wide a star, and it sits centred on originPos or, when not isCenter, starts there.
		/// </summary>
		public static void SetGradeStarSpriteTempFunc(UISprite starSprite, Vector3 originPos, BaseData.Character.EGRADE grade, int starSize,
			bool isEquipment, bool isCenter, bool isAwakenEquip, BaseData.Character.EAWAKEN_TYPE awakenType)
		{
			int count = BaseData.GetGradeStarCount(grade);
			string kind = isEquipment ? "equipstar_" : "star_";
			if (isAwakenEquip || awakenType != BaseData.Character.EAWAKEN_TYPE.NORMAL)
			{
				kind = Util.StringFormat(kind, isAwakenEquip ? "awaken" : awakenType.ToString().ToLower(), "_");
			}
			starSprite.spriteName = Util.StringFormat(kind, count.ToString());
			starSprite.width = count * starSize;
			starSprite.height = starSize;
			starSprite.transform.localPosition = isCenter ? originPos : originPos + new Vector3(starSprite.width / 2f, 0f, 0f);
		}

		/// <summary>
		/// The number at the start of name, or -1 when it does not start with a digit.
		/// </summary>
		internal static int GetKey(string name)
		{
			int key = -1;
			for (int i = 0; i < name.Length && char.IsDigit(name[i]); ++i)
			{
				key = (key < 0 ? 0 : key * 10) + (name[i] - '0');
			}
			return key;
		}

		/// <summary>
		/// go itself when T is GameObject, otherwise its component T (Transform included).
		/// </summary>
		internal static T GetAs<T>(GameObject go) where T : Object
		{
			if (go == null)
			{
				return null;
			}
			if (typeof(T) == typeof(GameObject))
			{
				return go as T;
			}
			return go.GetComponent(typeof(T)) as T;
		}
	}
}
