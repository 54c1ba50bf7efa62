/* SUMMARY
 * 캐릭터의 카드 1장. 이 카드 6개로 이루어진 리스트가 CharEnemyListItem.cs
 * 파일명은 EnemySlot이나, 적이 아니라 캐릭터(Character, 줄여서 Char) 정보를 가지고 있다.(아군은 사용 X)
 */
using UnityEngine;
using static MELNERIO.BaseData;

namespace MELNERIO
{
	public class CharEnemySlot : MonoBehaviour
	{
		private int idx;
		private int roundID;
		
		private PvEDungeon.Key dungeonKey;
		private BaseRound currRound;
		private SelfInfo.Character selfChar;
		private Character baseChar;

		private UIToggle checkbox;

		public void Initialize(int idx, int roundID)
		{
			this.idx = idx;
			this.roundID = roundID;

			// Uses whichever dungeon SelfInfo holds at this moment to find the round.
			dungeonKey = SelfInfo.Instance.SelDungeonKey;
			currRound = Singleton<BaseData>.Instance.GetBasePvERound(dungeonKey, roundID);		// 라운드의 ID
			selfChar = currRound.Character[idx];						// 라운드ID의 InstanceID

			checkbox = transform.FindChild("Checkbox").GetComponent<UIToggle>();		// 배틀 스테이지/캐릭터 상세보기 창으로 넘어가기 위한 체크박스
			Transform lvTrans = transform.FindChild("Level");									// 캐릭터 레벨
			Transform mainTrans = transform.FindChild("Main");									// 전체 틀
			Transform gradeTrans = mainTrans.FindChild("Grade");								// 캐릭터 등급 (1~3성급)

			// A null entry or ID -1 is an empty slot, so the card parts are hidden and the button
			// disabled. isSlotEmpty and OnCharClickFinished treat both cases as empty as well.
			if (selfChar == null || selfChar.ID == -1)
			{
				NGUITools.SetActive(checkbox.gameObject, false);
				NGUITools.SetActive(lvTrans.gameObject, false);
				mainTrans.GetComponent<UIButton>().isEnabled = false;
				NGUITools.SetActive(mainTrans.FindChild("Class").gameObject, false);
				mainTrans.FindChild("Frame").GetComponent<UISprite>().alpha = 0f;
				NGUITools.SetActive(mainTrans.FindChild("Property").gameObject, false);
				NGUITools.SetActive(mainTrans.FindChild("Thumbnail").gameObject, false);
				NGUITools.SetActive(gradeTrans.gameObject, false);


			}
			else
			{
				baseChar = Singleton<BaseData>.Instance.GetCharacter(selfChar.ID);
				// Sprite names are built from lower-cased enum names with a fixed prefix.
				mainTrans.FindChild("Class").GetComponent<UISprite>().spriteName = "class_" + baseChar.Class.ToString().ToLower();
				mainTrans.FindChild("Frame").GetComponent<UISprite>().alpha = 1f;
				mainTrans.FindChild("Property").GetComponent<UISprite>().spriteName = baseChar.Element.ToString().ToLower();
				
				UITexture texture = mainTrans.FindChild("Thumbnail").GetComponent<UITexture>();
				texture.mainTexture = Util.GetThumbnailTexture(baseChar.ImageName);

				gradeTrans.FindChild("CardFrame").GetComponent<UISprite>().spriteName = "card_" + baseChar.GradeStar.ToString().ToLower();
				lvTrans.FindChild("Text").GetComponent<UILabel>().text = selfChar.Lv.ToString();
			}

			// Name, detail and max-level parts are always hidden on these cards.
			NGUITools.SetActive(transform.FindChild("CharName").gameObject, false);
			NGUITools.SetActive(transform.FindChild("Detail").gameObject, false);
			NGUITools.SetActive(transform.FindChild("MaxLevel").gameObject, false);
		}

		private void OnCharClick()
		{
			CharEnemyList listPn = NGUITools.FindInParents<CharEnemyList>(gameObject);
			listPn.OnCharClick(idx);
		}

		public void Check()
		{
			// Same guard as UnCheck, so both setters behave alike.
			checkbox.optionCanBeNone = true;
			checkbox.value = true;
			checkbox.optionCanBeNone = false;
		}

		public void UnCheck()
		{
			// optionCanBeNone is raised only for the assignment, so a grouped toggle can be
			// switched off from code, then restored.
			checkbox.optionCanBeNone = true;
			checkbox.value = false;
			checkbox.optionCanBeNone = false;
		}

		private void OnCharClickFinished(int idx)
		{
			// Empty slots ignore the selection. The clicked index checks this card and unchecks
			// every other one.
			if (this.selfChar == null || this.selfChar.ID == -1)
			{
				return;
			}
			if (this.idx == idx)
			{
				Check();
			}
			else
			{
				UnCheck();
			}
		}

		public bool isSlotEmpty()
		{
			return this.selfChar == null || this.selfChar.ID == -1;
		}

		public Character.EATTACK_TYPE3 GetProperty()
		{
			// baseChar is set only for filled slots.
			return this.baseChar.Element;
		}
	}
}
