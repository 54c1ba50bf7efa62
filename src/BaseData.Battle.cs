namespace MELNERIO
{
	public partial class BaseData
	{
		public partial class skill_table
		{
			/// <summary>The skill's effect: its timing file is InGamePrefab/SkillEffectController/Effect.xml (none: the default effects).</summary>
			public string Effect;
		}
	}
}
