using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MELNERIO
{
	/// <summary>
	/// Framework part of Util: prefabs put on the UI or in the game world, the art and sounds by
	/// name, text formatting, coroutines.
	/// </summary>
	public static partial class Util
	{
		/// <summary>
		/// A copy of the prefab at path under the scene's UIParentTrans, shown or hidden.
		/// </summary>
		public static GameObject CreatePrefabOnUI(string path, bool isActive)
		{
			GameObject uiParent = GameObject.Find("UIParentTrans");
			GameObject go = ResourceLoader.CreatePrefab(path, uiParent != null ? uiParent.transform : null);
			if (go != null)
			{
				go.SetActive(isActive);
			}
			return go;
		}

		/// <summary>
		/// A copy of the popup prefab at path under parent, at localPos.
		/// </summary>
		public static GameObject CreatePopup(string path, Transform parent, Vector3 localPos)
		{
			GameObject go = ResourceLoader.CreatePrefab(path, parent);
			if (go != null)
			{
				go.transform.localPosition = localPos;
			}
			return go;
		}

		/// <summary>
		/// A copy of the prefab at path with no parent; the caller places it.
		/// </summary>
		public static GameObject InstantiatePrefab(string path)
		{
			return ResourceLoader.CreatePrefab(path, null);
		}

		/// <summary>
		/// A copy of the prefab at path in the game world (no UI parent), for the battle's effects.
		/// </summary>
		public static GameObject CreatePrefabOnGameWorld(string path)
		{
			return ResourceLoader.CreatePrefab(path, null);
		}

		/// <summary>
		/// The parts joined into one string.
		/// </summary>
		public static string StringFormat(params string[] strs)
		{
			return string.Concat(strs);
		}

		/// <summary>
		/// format filled with args, for the callers that pass values that are not strings
		/// (Util.StringFormat("genii_{0}", id)); parts that are all strings are joined.
		/// </summary>
		public static string StringFormat(string format, params object[] args)
		{
			return string.Format(format, args);
		}

		/// <summary>
		/// A number with thousands separators, 1234567 gives "1,234,567".
		/// </summary>
		public static string GetNumberStr(long value)
		{
			return value.ToString("N0", CultureInfo.InvariantCulture);
		}

		/// <summary>A price or amount as GetNumberStr writes it, 12500 gives "12,500".</summary>
		public static string GetPriceStringFromValue(long value)
		{
			return GetNumberStr(value);
		}

		/// <summary>
		/// The amount a shop item gives, as GetNumberStr writes it: CommonValue of goods and tickets,
		/// GaugeValue of the other kinds (as RandomShopItem counts them).
		/// </summary>
		public static string GetShopDataValueStr(ShopData.ShopItemData shopItem)
		{
			bool isGoods = shopItem.ItemID >= ShopData.ITEM_ID.DIAMOND && shopItem.ItemID <= ShopData.ITEM_ID.INFINITY_DUNGEON_TICKET;
			return GetNumberStr(isGoods ? shopItem.CommonValue : shopItem.GaugeValue);
		}

		/// <summary>
		/// A span of ticks in its largest unitCount units from days down to minutes (to seconds
		/// withSeconds): 3 days 4 hours 5 minutes with 2 units gives "3d 4h".
		/// </summary>
		public static string GetTimeString(long ticks, bool withSeconds, int unitCount)
		{
			TimeSpan span = TimeSpan.FromTicks(ticks);
			int[] values = { (int)span.TotalDays, span.Hours, span.Minutes, span.Seconds };
			string[] units = { "d", "h", "m", "s" };
			int last = withSeconds ? 3 : 2;
			List<string> parts = new List<string>();
			for (int i = 0; i <= last && parts.Count < unitCount; i++)
			{
				if (values[i] > 0 || parts.Count > 0)
				{
					parts.Add(values[i] + units[i]);
				}
			}
			return parts.Count > 0 ? string.Join(" ", parts) : "0" + units[last];
		}

		/// <summary>A colour as NGUI's colour code in text, "RRGGBB" ([RRGGBB]text[-]).</summary>
		public static string GetColorToString(Color color)
		{
			Color32 c = color;
			return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
		}

		/// <summary>The grey that dims what may not be picked.</summary>
		public static readonly Color DimColor = Color.gray;

		/// <summary>The enum member named str, in any case (a toggle named after an Item.EPART member, say).</summary>
		public static T StrToEnum<T>(string str)
		{
			return (T)Enum.Parse(typeof(T), str, true);
		}

		/// <summary>True when value lies outside min..max (both ends allowed).</summary>
		public static bool IsOutside(int value, int min, int max)
		{
			return value < min || value > max;
		}

		/// <summary>The table stats of a piece of equipment.</summary>
		public static Stat GetStat(BaseData.Equipment equipment)
		{
			return equipment.GetStat();
		}

		/// <summary>The stats of the player's piece of equipment, its reinforcement included.</summary>
		public static Stat GetStat(Item.Equipment equipment)
		{
			Func<int>[] stats = equipment.Stats;
			return new Stat
			{
				Attack = stats[0](), Defense = stats[1](), MaxHP = stats[2](), CounterAttack = stats[3](), CriticalTrigger = stats[4](),
				EvasionTrigger = stats[5](), Accuracy = stats[6](), CriticalRange = stats[7](), SkillAccuracy = stats[8](), SkillResist = stats[9](),
			};
		}

		/// <summary>
		/// The part of deck's battle point (GetUserStatPoint(deck)) that the hero in slot brings:
		/// its attack, defense and HP.
		/// </summary>
		public static int GetUserStatPoint(SelfInfo.CharDeck deck, SelfInfo.Character character, int slot)
		{
			return character.Attack + character.Defense + character.MaxHP;
		}

		/// <summary>Whether the player has cleared that adventure stage.</summary>
		public static bool DidClearDungeon(int actID, int dungeonID, BaseData.PvEDungeon.EDIFFICULTY difficulty)
		{
			return SelfInfo.Instance.isPvEDungeonClear(actID, dungeonID, difficulty);
		}

		/// <summary>
		/// Seconds that a number of animation frames last at 30 frames a second.
		/// </summary>
		public static float FrameToTime(int frame)
		{
			return frame / 30f;
		}

		public static void SetXY(GameObject go, float x, float y)
		{
			Vector3 pos = go.transform.localPosition;
			go.transform.localPosition = new Vector3(x, y, pos.z);
		}

		/// <summary>Sets how deep go stands (its z) and keeps its x and y.</summary>
		public static void SetZLayer(GameObject go, float z)
		{
			Vector3 pos = go.transform.localPosition;
			go.transform.localPosition = new Vector3(pos.x, pos.y, z);
		}

		/// <summary>Scales go evenly by scale (an effect to a hero's size).</summary>
		public static void SetScale(GameObject go, float scale)
		{
			go.transform.localScale = Vector3.one * scale;
		}

		/// <summary>
		/// Where the battle's effect prefabs are.
		/// </summary>
		public const string INGAME_EFFECT_POS = "InGamePrefab/Effect/";

		/// <summary>Where the battle's sound effects are (a folder for PlayAudio).</summary>
		public const string EFFECT_AUDIO_POS = "Sound/Effect";

		/// <summary>
		/// The effects the main bar can play when the goods change.
		/// </summary>
		public enum MainBar
		{
			EFFECT_NONE,
		}

		/// <summary>
		/// The name colour of a grade by its star count (1: white ... 6 and more: red); not
		/// isBright gives a darker tone of it.
		/// </summary>
		public static Color GetGradeColor(int gradeStar, bool isBright = true)
		{
			Color[] colors = { Color.white, new Color(0.3f, 0.9f, 0.3f, 1f), new Color(0.3f, 0.6f, 1f, 1f), new Color(0.75f, 0.4f, 1f, 1f), new Color(1f, 0.6f, 0.1f, 1f), new Color(1f, 0.25f, 0.25f, 1f) };
			Color color = colors[Mathf.Clamp(gradeStar - 1, 0, colors.Length - 1)];
			return isBright ? color : Color.Lerp(color, Color.black, 0.3f);
		}

		/// <summary>
		/// The hero's picture (Resources/Texture/Character/imageName).
		/// </summary>
		public static Texture GetCharacterTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/Character/" + imageName);
		}

		/// <summary>The hero's small picture (Resources/Texture/Thumbnail/imageName).</summary>
		public static Texture GetThumbnailTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/Thumbnail/" + imageName);
		}

		/// <summary>The equipment's icon (Resources/Texture/Equipment/imageName).</summary>
		public static Texture GetEquipmentTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/Equipment/" + imageName);
		}

		/// <summary>The icon of a material, reward or goods (Resources/Texture/Material/imageName).</summary>
		public static Texture GetMaterialTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/Material/" + imageName);
		}

		/// <summary>A screen's background picture (Resources/Texture/Background/imageName).</summary>
		public static Texture GetBackgroundTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/Background/" + imageName);
		}

		/// <summary>The skill's icon (Resources/Texture/SkillIcon/imageName).</summary>
		public static Texture GetSkillIconTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/SkillIcon/" + imageName);
		}

		/// <summary>The icon of an item spent in battle or the shop (Resources/Texture/SpendItem/imageName).</summary>
		public static Texture GetSpendItemTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/SpendItem/" + imageName);
		}

		/// <summary>A help page's picture (Resources/Texture/Tutorial/imageName, "tutor05").</summary>
		public static Texture GetTutorialTexture(string imageName)
		{
			return Resources.Load<Texture>("Texture/Tutorial/" + imageName);
		}

		/// <summary>A picture with words in it, in the game's language (Resources/Texture/Localizing/imageName).</summary>
		public static Texture GetLocalizingImage(string imageName)
		{
			return Resources.Load<Texture>("Texture/Localizing/" + imageName);
		}

		/// <summary>The picture at path below Resources, as a data table names it.</summary>
		public static Texture GetPathTexture(string path)
		{
			return Resources.Load<Texture>(path);
		}

		/// <summary>
		/// A skill effect's timing file (Resources/InGamePrefab/SkillEffectController/fileName; the
		/// callers name it with its ".xml").
		/// </summary>
		public static TextAsset GetSkillEffectController(string fileName)
		{
			return Resources.Load<TextAsset>("InGamePrefab/SkillEffectController/" + System.IO.Path.ChangeExtension(fileName, null));
		}

		/// <summary>
		/// The grade's stars on starTrans's sprite (see UI.SetGradeStarSpriteTempFunc).
		/// </summary>
		public static void SetGradeStarSprite(Transform starTrans, Vector3 originPos, BaseData.Character.EGRADE grade, int starSize,
			bool isEquipment, bool isCenter, bool isAwakenEquip, BaseData.Character.EAWAKEN_TYPE awakenType = BaseData.Character.EAWAKEN_TYPE.NORMAL)
		{
			UI.SetGradeStarSpriteTempFunc(starTrans.GetComponent<UISprite>(), originPos, grade, starSize, isEquipment, isCenter, isAwakenEquip, awakenType);
		}

		/// <summary>
		/// Plays the sound Resources/folder/clipName once at volume.
		/// </summary>
		public static void PlayAudio(string folder, string clipName, float volume)
		{
			if (_audio == null)
			{
				_audio = new GameObject("Audio").AddComponent<AudioSource>();
			}
			_audio.PlayOneShot(Resources.Load<AudioClip>(folder + "/" + clipName), volume);
		}

		private static AudioSource _audio;

		/// <summary>
		/// Runs action after seconds (a coroutine for StartCoroutine).
		/// </summary>
		public static IEnumerator Delaying(float seconds, System.Action action)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}

		/// <summary>
		/// Shows the player's goods again where the lobby shows them: its main screen and its top bar.
		/// </summary>
		public static void UpdateMainBar(MainBar effect = MainBar.EFFECT_NONE)
		{
			ContentsMainView mainView = Object.FindObjectOfType<ContentsMainView>();
			if (mainView != null)
			{
				mainView.ShowUserInfo();
			}
			FixedUI topBar = Object.FindObjectOfType<FixedUI>();
			if (topBar != null)
			{
				topBar.UpdateUIData();
			}
		}

		/// <summary>
		/// The music track of that name (Resources/Sound/BGM/name).
		/// </summary>
		public static AudioClip GetBGMAudio(string name)
		{
			return Resources.Load<AudioClip>("Sound/BGM/" + name);
		}

		/// <summary>
		/// Runs routine on a runner object of the current scene, for code that is not a
		/// MonoBehaviour itself; it stops with the scene.
		/// </summary>
		public static Coroutine RunCoroutine(IEnumerator routine)
		{
			if (_runner == null)
			{
				_runner = new GameObject("CoroutineRunner").AddComponent<CoroutineRunner>();
			}
			return _runner.StartCoroutine(routine);
		}

		private static CoroutineRunner _runner;

		private class CoroutineRunner : MonoBehaviour
		{
		}
	}
}
