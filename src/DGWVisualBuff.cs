using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A buff shown on a fighter (an effect on it while the buff lasts), one kind a BuffVisual.
	/// The kinds with their own effects derive from it; the others show nothing.
	/// </summary>
	public class DGWVisualBuff : DGWSkillEffectVisual
	{
		private const float SHOW_TIME = 2f;

		/// <summary>The kind of buff shown.</summary>
		public BuffVisual VBType = BuffVisual.Default;

		public virtual void Initialize(DGWVisualChar buffOwner)
		{
			this.buffOwner = buffOwner;
			Owner = buffOwner;
		}

		/// <summary>The buff has come onto its owner.</summary>
		public virtual void OnBuffStarted()
		{
		}

		/// <summary>The buff has left its owner.</summary>
		public virtual void OnBuffEnded()
		{
		}

		/// <summary>The effect played once at pos, gone after SHOW_TIME.</summary>
		protected void ShowBuff(string effectName, Vector2 pos)
		{
			GameObject effect = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + effectName);
			DGWInGameDepth.SetDepth(effect, DGWInGameDepth.DEPTH.EFFECT);
			Util.SetXY(effect, pos.x, pos.y);
			Object.Destroy(effect, SHOW_TIME);
		}
	}
}
