using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A hero's page of the hero book (ViewNo.kCharacterBookInfo), as a hero link in chat opens it:
	/// the hero's name, grade, class, picture and description from the tables.
	/// </summary>
	public class CharacterBookInfo : ContentsViewBase
	{
		private enum PART
		{
			NAME = 1,
			GRADE = 2,
			CLASS = 3,
			FACE = 4,
			DESC = 5,
		}

		/// <summary>
		/// Shows the hero id (its table row character); heroIDs are the heroes of the book page it
		/// was opened from (none from a link).
		/// </summary>
		public void SetData(int id, BaseData.Character character, List<int> heroIDs, bool isLink)
		{
			GetPart<UILabel>(PART.NAME).text = character.Name;
			GetPart<UILabel>(PART.GRADE).text = character.GradeStar.ToString();
			GetPart<UILabel>(PART.CLASS).text = character.Class.ToString();
			GetPart<UITexture>(PART.FACE).mainTexture = Util.GetThumbnailTexture(character.ImageName);
			GetPart<UILabel>(PART.DESC).text = character.Desc1;
		}
	}
}
