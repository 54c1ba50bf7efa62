using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Util's battle maths: rounding and bounds, the percent roll, buff factor sums and the parsing
	/// of the buff and data texts.
	/// </summary>
	public static partial class Util
	{
		public static int RoundToInt(float value)
		{
			return Mathf.RoundToInt(value);
		}

		public static int BoundIn(int value, int min, int max)
		{
			return Mathf.Clamp(value, min, max);
		}

		public static float BoundIn(float value, float min, float max)
		{
			return Mathf.Clamp(value, min, max);
		}

		/// <summary>
		/// A roll from 0 to 99 on UnityEngine.Random.
		/// </summary>
		public static int Rand100()
		{
			return Random.Range(0, 100);
		}

		/// <summary>
		/// The sum of the factors of this type in every buff whose condition holds for etcInfo.
		/// </summary>
		public static float GetFactor(List<DGWBuff> buffList, BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			float factor = 0f;
			for (int i = 0; i < buffList.Count; i++)
			{
				factor += GetSingleBuffFactor(buffList[i].Data, type, etcInfo);
			}
			return factor;
		}

		public static float GetFactor(BuffData[] buffData, BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			float factor = 0f;
			if (buffData == null)
				return factor;
			for (int i = 0; i < buffData.Length; i++)
			{
				factor += GetSingleBuffFactor(buffData[i], type, etcInfo);
			}
			return factor;
		}

		/// <summary>
		/// The sum of one buff's factors of this type; 0 when the buff is null or its condition
		/// does not hold for etcInfo.
		/// </summary>
		public static float GetSingleBuffFactor(BuffData buffData, BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			if (buffData == null || !buffData.IsConditionSatisfied(etcInfo))
				return 0f;

			float factor = 0f;
			for (int i = 0; i < buffData.factors.Count; i++)
			{
				if (buffData.factors[i].type == type)
					factor += buffData.factors[i].value;
			}
			return factor;
		}

		/// <summary>
		/// Splits "a=1,b=2" (entries by entrySeparator, key and value by keyValueSeparator) into a
		/// dictionary of trimmed keys and values. An entry without the separator gets a null value;
		/// a later entry with the same key replaces the earlier one.
		/// </summary>
		public static Dictionary<string, string> MakeParamAsKeyAndValueForm(string text, char entrySeparator, char keyValueSeparator)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(text))
				return result;

			foreach (string entry in text.Split(entrySeparator))
			{
				if (entry.Trim().Length == 0)
					continue;

				int at = entry.IndexOf(keyValueSeparator);
				if (at < 0)
					result[entry.Trim()] = null;
				else
					result[entry.Substring(0, at).Trim()] = entry.Substring(at + 1).Trim();
			}
			return result;
		}

		/// <summary>
		/// "Func(a=1,b=2)" gives [Func, "a=1,b=2"]: the name, then the text between the first '('
		/// and the last ')' when there is any (a story script's parameters are split by its caller);
		/// a name without parentheses gives [name]; an empty text an empty list.
		/// </summary>
		public static List<string> GetFuncAndParamFromString(string text)
		{
			List<string> result = new List<string>();
			if (string.IsNullOrEmpty(text))
				return result;

			int open = text.IndexOf('(');
			int close = text.LastIndexOf(')');
			string func = (open < 0 ? text : text.Substring(0, open)).Trim();
			if (func.Length > 0)
				result.Add(func);
			if (open >= 0)
			{
				string param = (close > open ? text.Substring(open + 1, close - open - 1) : text.Substring(open + 1)).Trim();
				if (param.Length > 0)
					result.Add(param);
			}
			return result;
		}

		/// <summary>
		/// A data text from Resources, such as the cinematic battle's teams.
		/// </summary>
		public static TextAsset GetTextAsset(string name)
		{
			return Resources.Load<TextAsset>(name);
		}

		/// <summary>
		/// The battle point of a deck: the attack, defense and HP of its heroes added up.
		/// </summary>
		public static int GetUserStatPoint(SelfInfo.CharDeck deck)
		{
			int point = 0;
			for (int i = 0; i < SelfInfo.CharDeck.SLOT_COUNT; i++)
			{
				SelfInfo.Character character = deck.GetCharacter(i);
				if (character != null)
					point += character.Attack + character.Defense + character.MaxHP;
			}
			return point;
		}
	}
}
