using MELNERIO;

namespace MELNERIO
{

	/// <summary>
	/// 스킬의 사용자, 타격받는 유닛과 같은 게임 정보와 각 정보에 대한 인덱스를 정해준다.
	/// 스킬의 예는 currIdx = 0 일 때 intType(SKILL_ID)에 사용되는 스킬 아이디가 저장되어있다.
	/// </summary>
	public class DGWEtcInfo
	{
		public enum Type : int
		{
			/// <summary>
			/// 초기 상태
			/// </summary>
			Invalid = 0,
			/// <summary>
			/// 스킬 사용
			/// </summary>
			UsingSkill = 1,
			/// <summary>
			/// 일반 공격
			/// </summary>
			NormalAttack = 2,
		}
		
		public DGWEtcInfo.Type type;
		
		/// <summary>
		/// These index separate arrays, so sharing 0 does not collide. SHOOTER and VICTIM both
		/// index charVal and must stay distinct.
		/// </summary>
		private const int SKILL_ID = 0;
		private const int CRITICAL = 0;
		private const int SHOOTER = 0;
		private const int VICTIM = 1;
		
		private const int MAX_ARG = 4;
		private static DGWEtcInfo shared = new DGWEtcInfo();
		
		public int[] intVal = new int[MAX_ARG];
		public bool[] boolVal = new bool[MAX_ARG];
		public  DGWCharacter[] charVal = new DGWCharacter[MAX_ARG];

		public void Init()
		{
			type = Type.Invalid;
			
			for (int i = 0; i < intVal.Length; i++)
				intVal[i] = 0;
			
			for (int i = 0; i < boolVal.Length; i++)
				boolVal[i] = false;
			
			for (int i = 0; i < charVal.Length; i++)
				charVal[i] = null;
		}
		
		/// <summary>
		/// Clears and returns the same object on every call. Anything still holding an earlier
		/// result sees its fields wiped, so finish using it before calling again.
		/// </summary>
		public static DGWEtcInfo GetInstance()
		{
			shared.Init();
			return shared;
		}
		
		public int SkillID{
			get{return intVal[SKILL_ID];}
			set{intVal[SKILL_ID] = value;}
		}
		
		public bool Critical{ 
			get{ return boolVal[CRITICAL]; }
			set{ boolVal[CRITICAL] = value; }
		}
		
		public DGWCharacter Shooter{ 
			get{ return charVal[SHOOTER]; } 
			set{ charVal[SHOOTER] = value; }
		}
		
		public DGWCharacter Victim{ 
			get{ return charVal[VICTIM]; } 
			set{ charVal[VICTIM] = value; }
		}
		
	}
}
