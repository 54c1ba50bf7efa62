namespace MELNERIO
{
	/// <summary>
	/// The battle's tuning values.
	/// </summary>
	public class EnterPrototypeSimulation
	{
		/// <summary>
		/// The constant added to a defence (in DGWCharacter.Defense and again in the damage
		/// divisor), so low defences do not make hits explode: damage = attack / defence * 500.
		/// </summary>
		public static float constaValue = 100f;

		/// <summary>
		/// The global skill cool time in seconds: after any skill of a team fires, no skill of that
		/// team is ready again sooner (DGWNewSkill.GLOBAL_COOLTIME).
		/// </summary>
		public static float globalValue = 2f;
	}
}
