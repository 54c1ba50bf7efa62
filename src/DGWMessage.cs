/*
 * Builds battle messages and passes them to DGWGameRule.Instance.OnMessage, always through one
 * shared DGWMessage object. Each DGWMsgSender method gets that object from GetInstance, which
 * wipes every slot. It then sets the type and the slots its event needs, dispatches the message
 * and, except for SendBattleStart, returns it. Because the object is shared, the next send
 * overwrites a returned message, so it must be read before anything else sends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	public class DGWMsgSender
	{
		public static void SendBattleStart() {
			var msg = DGWMessage.GetInstance;
			msg.type = DGWMessage.MsgType.BattleStart;
			DGWGameRule.Instance.OnMessage( msg );
		}

		/// <summary>
		/// The returned message is the shared instance, so its turnFinishedAffectData holds only
		/// what was added during OnMessage.
		/// </summary>
		public static DGWMessage SendTurnDecreased()
		{
			var msg = DGWMessage.GetInstance;
			msg.type = DGWMessage.MsgType.TurnDecrease;
			msg.turnFinishedAffectData.Clear();
			DGWGameRule.Instance.OnMessage( msg );
			return msg;
		}

		public static DGWMessage SendActionFinished()
		{
			var msg = DGWMessage.GetInstance;
			msg.type = DGWMessage.MsgType.ActionEnd;
			msg.turnFinishedAffectData.Clear();
			DGWGameRule.Instance.OnMessage( msg );
			return msg;
		}

		public static DGWMessage SendDeath( DGWCharacter shooter, DGWCharacter victim, int damage) {
			var msg = DGWMessage.GetInstance;
			msg.type = DGWMessage.MsgType.Death;
			msg.Shooter = shooter;
			msg.Victim = victim;
			msg.Damage = damage;
			DGWGameRule.Instance.OnMessage( msg );
			return msg;
		}

		public static DGWMessage SendNormalAttack( DGWCharacter shooter, DGWCharacter victim, bool isCritical, int dmgValue ) {
			var msg = DGWMessage.GetInstance;
			msg.type = DGWMessage.MsgType.NormalAttack;
			msg.Shooter = shooter;
			msg.Victim = victim;
			msg.Critical = isCritical;
			msg.Damage = dmgValue;
			DGWGameRule.Instance.OnMessage( msg );
			return msg;
		}
	}

	public class DGWMessage
	{
		/// <summary>
		/// The single instance that every GetInstance call resets and returns.
		/// </summary>
		private static DGWMessage temp = new DGWMessage();

		/// <summary>
		/// Slot constants index separate per-type arrays, so DAMAGE, CRITICAL and SHOOTER can all
		/// be 0 without clashing: Damage is intVal[0], Critical is boolVal[0], Shooter is chrVal[0]
		/// and Victim is chrVal[1].
		/// </summary>
		public const int DAMAGE		 = 0;
		public int Damage{ get{ return intVal[DAMAGE]; } set{ intVal[DAMAGE] = value; }}

		public const int CRITICAL	 = 0;
		public bool Critical { get{ return boolVal[CRITICAL]; } set{ boolVal[CRITICAL] = value; }}

		public const int SHOOTER	 = 0;
		public DGWCharacter Shooter { get{ return chrVal[SHOOTER]; } set{ chrVal[SHOOTER] = value; }}

		public const int VICTIM		 = 1;
		public DGWCharacter Victim { get{ return chrVal[VICTIM]; } set{ chrVal[VICTIM] = value; }}

		public const int AFFECT_DATA = 0;

		/// <summary>
		/// Every slot constant must stay below ARG_MAX, or its property throws
		/// IndexOutOfRangeException.
		/// </summary>
		public const int ARG_MAX = 5; //それぞれの値の最大取得数

		public MsgType type;
		public int[] intVal		    = new int[ARG_MAX];
		public float[] floatVal     = new float[ARG_MAX];
		public bool[] boolVal		= new bool[ARG_MAX];
		public DGWCharacter[] chrVal= new DGWCharacter[ARG_MAX];
		public DGWAffectData[] affectVal = new DGWAffectData[ARG_MAX];
		public List<DGWAffectData> turnFinishedAffectData = new List<DGWAffectData>();

		public static DGWMessage GetInstance{ get{ temp.Init(); return temp; }}

		/// <summary>
		/// Resets every slot to its default and empties the list, so no value from the previous
		/// event carries into the next one.
		/// </summary>
		public void Init()
		{
			for( int i = 0; i < intVal.Length; i++ ) {
				intVal[i] = 0;
			}
			for( int i = 0; i < floatVal.Length; i++ ) {
				floatVal[i] = 0;
			}
			for( int i = 0; i < boolVal.Length; i++ ) {
				boolVal[i] = false;
			}
			for( int i = 0; i < chrVal.Length; i++ ) {
				chrVal[i] = null;
			}
			for( int i = 0; i < affectVal.Length; i++ ) {
				affectVal[i] = null;
			}
			turnFinishedAffectData.Clear();
		}

		public enum MsgType
		{
			None				= -1,

			BattleStart			,
			Death				,
			TurnDecrease		,
			ActionEnd			,
			NormalAttack		,
		}
	}
}
