using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The buffs shown on one visual fighter: each kind (BuffVisual) that has its own effect gets
	/// its DGWVisualBuff while a buff of that kind lasts on the fighter.
	/// </summary>
	public class DGWVisualBuffManager
	{
		public List<BuffVisual> VisibleBuffs = new List<BuffVisual>();

		/// <summary>The visual fighter the buffs are shown on.</summary>
		public DGWVisualChar Owner;

		private readonly Dictionary<BuffVisual, DGWVisualBuff> _shown = new Dictionary<BuffVisual, DGWVisualBuff>();

		public void AddVisibleBuff(BuffVisual type)
		{
			VisibleBuffs.Add(type);
			if (_shown.ContainsKey(type))
			{
				return;
			}
			DGWVisualBuff visualBuff = CreateVisualBuff(type);
			if (visualBuff == null)
			{
				return;
			}
			visualBuff.Initialize(Owner);
			_shown[type] = visualBuff;
			visualBuff.OnBuffStarted();
		}

		/// <summary>A buff of that kind has ended; its effect goes with the last of the kind.</summary>
		public void RemoveVisibleBuff(BuffVisual type)
		{
			VisibleBuffs.Remove(type);
			DGWVisualBuff visualBuff;
			if (!VisibleBuffs.Contains(type) && _shown.TryGetValue(type, out visualBuff))
			{
				_shown.Remove(type);
				visualBuff.OnBuffEnded();
			}
		}

		public void RemoveAll()
		{
			foreach (BuffVisual type in new List<BuffVisual>(VisibleBuffs))
			{
				RemoveVisibleBuff(type);
			}
		}

		private static DGWVisualBuff CreateVisualBuff(BuffVisual type)
		{
			switch (type)
			{
			case BuffVisual.DeathSign: return new DGWDeathSign();
			case BuffVisual.SpiderWeb_4300: return new DGWSpiderWeb_4300();
			case BuffVisual.SandwormMid_Skill_0_Loop: return new DGWSandwormMid_Skill_0_Loop();
			case BuffVisual.SandwormLoop90007: return new DGWSandwormLoop90007();
			case BuffVisual.SandwormLoop90008: return new DGWSandwormLoop90008();
			case BuffVisual.SandwormLoop90009: return new DGWSandwormLoop90009();
			case BuffVisual.Skill_1350: return new DGWSkill_1350();
			case BuffVisual.Skill_1510: return new DGWSkill_1510();
			case BuffVisual.Skill_1520: return new DGWSkill_1520();
			case BuffVisual.Skill_2014: return new DGWSkill_2014();
			case BuffVisual.E1930_Loop: return new DGWSkill_E1930();
			case BuffVisual.E1081_Loop: return new DGWSkill_1081();
			default: return null;
			}
		}
	}
}
