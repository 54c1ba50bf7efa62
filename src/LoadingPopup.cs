/*
 * Fills a loading popup, once on Awake, with a random tip and a randomly chosen character card:
 * portrait, attack type, class, grade-tinted nick and name, region icon and label, background,
 * grade stars and skill icons. Candidates come from the character dictionary, keeping only IDs
 * that pass IsNormal, with grade S or above but not SSPLUS and a region other than INVALID. The
 * fields only carry values between the steps of Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class LoadingPopup : MonoBehaviour
	{
		///////////////////////////////////////////////////////////////////
		//
		//	TIP
		//
		int charRandValue = 0;
		int tipID = 0;
		string tip;
		BaseData.Character baseChar = null;
		List<int> idList;
		ReadOnlyDictionary<int, BaseData.TipList> tipDic;
		void Awake()
		{
			Initialize();
		}

		void Initialize()
		{
			tipDic = Singleton<BaseData>.Instance.GetTipListDic();
			// Random.Range on ints excludes the maximum, so tipID runs from 0 to Count-1 and the
			// lookup below reads key tipID+100; with 5 tips, that is one of keys 100 to 104.
			tipID = Random.Range(0, tipDic.Count);
			tip = Singleton<BaseData>.Instance.GetTipList(tipID + 100).GetDesc;
			idList = new List<int>();
			// Every widget filled below is found under this ForUnactive child, which is switched
			// on first.
			transform.FindChild("ForUnactive").gameObject.SetActive(true);
			Transform active = transform.FindChild("ForUnactive");
			foreach (KeyValuePair<int, BaseData.Character> pair in Singleton<BaseData>.Instance.GetCharacterDic())
			{
				if (!BaseData.Character.IsNormal(pair.Key))
				{
					continue;
				}
				// The grade test relies on enum order: anything below S is dropped, and SSPLUS is
				// dropped separately.
				if (pair.Value.Grade < BaseData.Character.EGRADE.S || pair.Value.Region == BaseData.Character.EREGION.INVALID || pair.Value.Grade == BaseData.Character.EGRADE.SSPLUS)
				{
					continue;
				}
				idList.Add(pair.Key);
			}
			// This needs at least one candidate; with an empty list, idList[0] throws.
			charRandValue = Random.Range(0, idList.Count);
			baseChar = Singleton<BaseData>.Instance.GetCharacter(idList[charRandValue]);
			active.FindChild("Character").GetComponent<UITexture>().mainTexture = Util.GetCharacterTexture(baseChar.ImageName);
			active.FindChild("Character").GetComponent<UITexture>().pivot = UIWidget.Pivot.Center;
			active.FindChild("Character").GetComponent<UITexture>().pivot = UIWidget.Pivot.Center;
			active.FindChild("AttackText").GetComponent<UILabel>().text = BaseData.Character.AttackType2Name[(int)baseChar.AttackType2];
			active.FindChild("Head/Class").GetComponent<UISprite>().spriteName = Util.StringFormat("class_", baseChar.Class.ToString().ToLower());
			active.FindChild("Head/ClassName").GetComponent<UILabel>().text = BaseData.Character.GetClassName(baseChar.Class);
			active.FindChild("Head/Nick").GetComponent<UILabel>().text = baseChar.Nick;
			active.FindChild("Head/Name").GetComponent<UILabel>().text = baseChar.Name;
			active.FindChild("Head/Nick").GetComponent<UILabel>().color = Util.GetGradeColor(baseChar.GradeStar, false);
			active.FindChild("Head/Name").GetComponent<UILabel>().color = Util.GetGradeColor(baseChar.GradeStar, false);
			active.FindChild("Head/Region/bg/Texture").GetComponent<UISprite>().spriteName = baseChar.Region.ToString().ToLower();

			string RegionToString = string.Empty;
			// Any region not listed here leaves the label as an empty string.
			switch (baseChar.Region)
			{
				case BaseData.Character.EREGION.AKERON:
					RegionToString = _Lang.Str(193);	//	아케론
					break;
				case BaseData.Character.EREGION.JURION:
					RegionToString = _Lang.Str(194);	//	쥬리온
					break;
				case BaseData.Character.EREGION.GANID:
					RegionToString = _Lang.Str(195);	//	가니드
					break;
				case BaseData.Character.EREGION.PROGSS:
					RegionToString = _Lang.Str(322);	//	프로트쓰
					break;
			}
			active.FindChild("bg").GetComponent<UITexture>().mainTexture = Util.GetBackgroundTexture(baseChar.BGName);
			active.FindChild("Head/Region/Text").GetComponent<UILabel>().text = RegionToString;
			Util.SetGradeStarSprite(active.FindChild("Grade"), new Vector3(-262f, 100f, 0f), baseChar.Grade, 18, false, false, false, baseChar.AwakenType);
			// Slots below SkillCount are shown and the rest hidden. Within the Skill array, a slot
			// takes that skill; past it, the slot takes PassiveSkill. With SkillCount 3 and
			// Skill.Length 2, slots 0 and 1 show Skill[0] and Skill[1], slot 2 shows the passive,
			// and slot 3 onward is hidden.
			for (int i = 0; i < active.FindChild("Skill/Icon").childCount; ++i)
			{
				Transform skillTrans = active.FindChild("Skill/Icon").GetChild(i);
				UITexture texture = skillTrans.FindChild("Background").GetComponent<UITexture>();
				if (baseChar.SkillCount > i)
				{
					skillTrans.gameObject.SetActive(true);
					BaseData.skill_table skill = null;
					if (baseChar.Skill.Length > i)
					{
						skill = Singleton<BaseData>.Instance.GetSkill_table(baseChar.Skill[i]);
					}
					else
					{
						skill = Singleton<BaseData>.Instance.GetSkill_table(baseChar.PassiveSkill);
					}
					texture.mainTexture = Util.GetSkillIconTexture(skill.ImageName);
					// The Passive badge appears only when the skill key is not an active skill.
					if (DGWNewSkillFactory.IsActiveSkill(skill.key))
					{
						skillTrans.FindChild("Passive").gameObject.SetActive(false);
					}
					else
					{
						skillTrans.FindChild("Passive").gameObject.SetActive(true);
					}
				}
				else
				{
					skillTrans.gameObject.SetActive(false);
				}
			}
			// The [FFFFC8] prefix is an NGUI color tag, which the label renders as the tip's text
			// color.
			active.FindChild("TipBox/Label").GetComponent<UILabel>().text = Util.StringFormat("[FFFFC8]", tip);
		}
	}
}
