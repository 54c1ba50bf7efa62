/*
 * Fills one team-effect row from BaseData. Initialize looks up the effect, falling back to an
 * empty TeamEffect when the key is absent, and sets the applied state. Keys of 20000 and above
 * show an icon with a label of "x " and the third CharacterID entry. Lower keys fill one grid slot
 * per character with portrait, class, element, grade stars and a deck highlight. Last, the
 * coloured bonus text is built from the parallel effectTypes and effectValues arrays.
 */
using System;
using UnityEngine;

using static MELNERIO.BaseData;

/// <summary>
/// Team effect UI item.
/// </summary>
namespace MELNERIO
{
	public class TeamEffectUIItem : MonoBehaviour
	{
		public UILabel teamEffectTypeName = null;
		public UILabel teamEffectValue = null;
		public GameObject charGrid = null;
		
		public UIViewObject[] listItem;
		public GameObject appliedLabel;
		
		public UISprite backPanel;
		
		/// <summary>
		/// Base position for the star row; each row moves it left by 10 per GradeStar.
		/// </summary>
		Vector3 initStarPos = new Vector3(66f, -58f, -1f);
		Vector3 initGradePos = new Vector3(6f, -38f, 0f);
		int teamEffectKey = -1;
		HeroManageView _heroManageView;
		
		public TeamEffectUIItem()
		{
		}
		
		/// <summary>
		/// charDeck is read only when isFriend is true. Friend rows highlight characters in that
		/// deck; otherwise the player's normal selected deck decides.
		/// </summary>
		public void Initialize(int teamEffectKey, bool isApplied, int[] charDeck=null, bool isFriend=false)
		{
			_heroManageView = ContentsViewBase.GetView<HeroManageView>(ViewNo.kHeroManageView);
			this.teamEffectKey = teamEffectKey;
			TeamEffect item = new TeamEffect();
			if(Singleton<BaseData>.Instance.GetTeamEffectInKey(teamEffectKey))
			{
				item = Singleton<BaseData>.Instance.GetTeamEffectByKey(teamEffectKey);
			}
			
			charGrid.SetActive(true);
			transform.FindChild("EffectInfo").gameObject.SetActive(false);
			// Applied rows are fully opaque; others are drawn at half alpha.
			backPanel.alpha = isApplied ? 1.0f : 0.5f;
			transform.FindChild("BtnUse").gameObject.SetActive(false);
			transform.FindChild("Applied").gameObject.SetActive(isApplied);
			
			teamEffectTypeName.text = item.GetName;
			
			if(teamEffectKey >= 20000)
			{
				transform.FindChild("EffectInfo").gameObject.SetActive(true);
				charGrid.SetActive(false);
				TeamEffect effectItem = new TeamEffect();
				if(Singleton<BaseData>.Instance.GetTeamEffectInKey(teamEffectKey))
				{
					effectItem = Singleton<BaseData>.Instance.GetTeamEffectByKey(teamEffectKey);
				}

				transform.FindChild("EffectInfo/Icon").GetComponent<UISprite>().spriteName = effectItem.TeamIcon;
				transform.FindChild("EffectInfo/Label").GetComponent<UILabel>().text = Util.StringFormat("x "+ effectItem.CharacterID[2]);
			}
			else
			{
				int index = 0;
				// Slot i in listItem and child i of Grid serve CharacterID[i], so both need at
				// least as many entries as there are characters.
				foreach(int characterKey in item.CharacterID)
				{
					UITexture iconTexture = listItem[index].GetViewItem("CharSprite").GetComponent<UITexture>();
					iconTexture.mainTexture = Util.GetThumbnailTexture(Singleton<BaseData>.Instance.GetCharacter(characterKey).ImageName);

					UISprite charGenii = listItem[index].GetViewItem("Genii").GetComponent<UISprite>();
					UISprite charClass = listItem[index].GetViewItem("Class").GetComponent<UISprite>();

					Character data = Singleton<BaseData>.Instance.GetCharacter(characterKey);

					iconTexture.mainTexture = Util.GetThumbnailTexture(data.ImageName);
					charClass.spriteName = Util.StringFormat("class_" + data.Class.ToString().ToLower());
					charGenii.spriteName = data.Element.ToString().ToLower();

					Util.SetGradeStarSprite(transform.FindChild("Grid").GetChild(index).FindChild("Star"), initStarPos, data.Grade, 12, false, false, false, data.AwakenType);

					if(isFriend)
					{
						bool isInDeck = false;
						for(int i=0; i < charDeck.Length; ++i)
						{
							if(charDeck[i] == characterKey)
								isInDeck = true;
						}
						transform.FindChild("Grid").GetChild(index).FindChild("Detail/Highlight").gameObject.SetActive(isInDeck);
					}
					else
						transform.FindChild("Grid").GetChild(index).FindChild("Detail/Highlight").gameObject.SetActive(SelfInfo.Instance.GetNormalSelCharDeck().CharIDExists(characterKey));

					// For example, GradeStar 3 gives x = 66 - 10 * 3 = 36.
					transform.FindChild("Grid").GetChild(index).FindChild("Star").localPosition = new Vector3(initStarPos.x - (10 * data.GradeStar), initStarPos.y, initStarPos.z);

					index++;
				}
			}

			string desc = string.Empty;
			// Each line is a white stat label followed by a green bonus, with lines joined by "\n"
			// and none after the last. Types outside the switch get only the bonus part.
			for(int i = 0 ; i < item.effectTypes.Length ; i++)
			{
				string text = string.Empty;
				switch(item.effectTypes[i])
				{
				case BuffData.Factor.Type.ATT:
					text = Util.StringFormat(text + "[ffffff]" + _Lang.Str(185) + " : [-]");
					break;
				case BuffData.Factor.Type.DEF:
					text = Util.StringFormat(text + "[ffffff]" + _Lang.Str(186) + " : [-]");
					break;
				case BuffData.Factor.Type.MHP:
					text = Util.StringFormat(text + "[ffffff]" + _Lang.Str(44) + " : [-]");
					break;
				case BuffData.Factor.Type.CA:
					text = Util.StringFormat(text + "[ffffff]" + _Lang.Str(219) + " : [-]");
					break;
				case BuffData.Factor.Type.CT:
					text = Util.StringFormat(text + "[ffffff]" + _Lang.Str(629) + " : [-]");
					break;
				case BuffData.Factor.Type.ET:
					text = Util.StringFormat(text + "[ffffff]" + _Lang.Str(220) + " : [-]");
					break;
				case BuffData.Factor.Type.ACC:
					text = Util.StringFormat(text + "[ffffff]" + _Lang.Str(221) + " : [-]");
					break;
				}
				
				// The value is a fraction shown as a percent, so 0.15 gives 15 and "+15%" in
				// green.
				text = Util.StringFormat(text + "[00ff00]+" + Convert.ToInt32(item.effectValues[i]*100f).ToString() + "%[-]");
				if(i < item.effectTypes.Length - 1)
					text = Util.StringFormat(text + "\n");
				
				desc = Util.StringFormat(desc + text);
			}
			
			teamEffectValue.text  = desc;
		}
		
	}
}
