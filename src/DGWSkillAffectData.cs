/*
 * Collects the per-target effect records from one skill use, tagged as either a hit or a skill
 * effect. AddAffect appends a record and points its Parent back at this object. GetAffectDataByChr
 * later regroups the records by victim ID so that each victim can be handled separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELNERIO
{
	public class DGWSkillAffectData
	{
		public enum Type
		{
			Invalid = 0,
			Action,						// 타격
			Skill,						// 스킬 효과(회복, 버프 등)
		}

		public Type TypeValue;
		public DGWNewSkill skillObj;
		public bool IsSkillReflect;
		private List< DGWAffectData > dataList = new List<DGWAffectData>();
        public string ActionVisual = string.Empty;

        public DGWCharacter SkillOwner { get { return skillObj.Owner; } }

		public List<DGWAffectData> DataList { get { return dataList; } }

		public void AddAffect( DGWAffectData value )
		{
			dataList.Add( value );
			value.Parent = this;
		}

		// SkillSimulateCor에서는 피격 대상 각각에 대해 시간차를 두고 Hit하기에...Character로 그룹핑된 Dictionary를 만들어야 ㅡㅡ;
		public Dictionary< int, List<DGWAffectData> > GetAffectDataByChr()
		{
			// Records keep their original order within each victim's list. With no records, the
			// result is null rather than an empty dictionary.
			Dictionary< int, List<DGWAffectData> > result = new Dictionary< int, List<DGWAffectData> >();

			for( int i=0; i<DataList.Count; ++i ) {
				var target = DataList[ i ];
				List<DGWAffectData> chrList = null;

				if( result.ContainsKey( target.Victim.ID ) == false ) {
					chrList = new List<DGWAffectData>();
					result.Add( target.Victim.ID, chrList );
				} else {
					chrList = result[ target.Victim.ID ];
				}

				chrList.Add( target );
			}

			if( result.Count <= 0 ) return null;

			return result;
		}
	}
}
