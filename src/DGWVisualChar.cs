using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A fighter as the battle scene shows it: its model on the stage, its bar (name and HP) on
	/// the in-battle UI, the effects on it, and the buffs shown on it (VBuffManager). The motions
	/// are played on its Animation and last MOTION_TIME.
	/// </summary>
	public class DGWVisualChar : MonoBehaviour
	{
		public enum Pivot
		{
			CENTER_POS,
			FIRING_POS,
			HIT_POS,
		}

		public const float MOTION_TIME = 0.3f;
		private const string BAR_PREFAB = "InGamePrefab/Global/InGameUI/CharUIBar";
		private const string MODEL_PATH = "InGamePrefab/Character/";

		public DGWVisualBuffManager VBuffManager = new DGWVisualBuffManager();

		/// <summary>The fighter shown.</summary>
		public DGWCharacter orig;

		public DGWVisualTeam CurrentTeam;

		/// <summary>The fighter's bar on the in-battle UI: its HP, name and the target mark.</summary>
		public UISlider UIBar;

		private readonly List<GameObject> _charEffects = new List<GameObject>();

		public Vector3 Pos
		{
			get { return transform.localPosition; }
			set { transform.localPosition = value; }
		}

		public Vector2 XYPos
		{
			get { return new Vector2(Pos.x, Pos.y); }
		}

		/// <summary>
		/// A visual fighter with the model of tableData on the battle's stage, drawn at depth.
		/// </summary>
		public static DGWVisualChar CreateCharPrefab(BaseData.Character tableData, int depth)
		{
			GameObject go = new GameObject(tableData.Name);
			go.transform.SetParent(PanelBattle.Instance.Stage, false);
			GameObject model = Util.CreatePrefabOnGameWorld(MODEL_PATH + tableData.ImageName);
			model.transform.SetParent(go.transform, false);
			DGWInGameDepth.SetDepth(go, depth);
			go.AddComponent<Animation>();
			return go.AddComponent<DGWVisualChar>();
		}

		/// <summary>Shows character: its size, and its bar with its name and HP.</summary>
		public void Initialize(DGWCharacter character)
		{
			orig = character;
			VBuffManager.Owner = this;
			Util.SetScale(gameObject, character.CharacterSize);
			UIBar = ResourceLoader.CreatePrefab(BAR_PREFAB, DGWInGameUI.Instance.BarParent).GetComponent<UISlider>();
			UIBar.name = "Bar" + character.ID;
			UIBar.transform.Find("Name").GetComponent<UILabel>().text = character.BaseDataCharacter.Name;
			EventDelegate.Set(UIBar.GetComponent<UIButton>().onClick, () => DGWGameRule_Visual.Instance.OnCharClicked(this));
			SetHPVisualValue(character.MaxHP, character.CurrentHP);
		}

		public Vector3 GetPivotPos(Pivot pivot)
		{
			float size = orig.CharacterSize;
			switch (pivot)
			{
			case Pivot.FIRING_POS:
				return Pos + new Vector3(orig.Side == MELNERIOTeamBase.ALLY_SIDE ? -40f * size : 40f * size, 60f * size, 0f);
			case Pivot.HIT_POS:
				return Pos + new Vector3(0f, 50f * size, 0f);
			default:
				return Pos + new Vector3(0f, 60f * size, 0f);
			}
		}

		/// <summary>Shows or hides the fighter, its bar and the effects on it.</summary>
		public void SetTotalActive(bool isActive)
		{
			gameObject.SetActive(isActive);
			UIBar.gameObject.SetActive(isActive);
			foreach (GameObject effect in _charEffects)
			{
				effect.SetActive(isActive);
			}
		}

		public void PlayMotion(string motion)
		{
			GetComponent<Animation>().Play(motion);
		}

		/// <summary>The fighter appears at its place.</summary>
		public void WarpIn()
		{
			PlayMotion("WarpIn");
		}

		/// <summary>The fighter leaves the stage: it is hidden when the motion ends.</summary>
		public void WarpBack()
		{
			PlayMotion("WarpBack");
			StartCoroutine(HideAfterMotion());
		}

		/// <summary>The fighter falls: its buffs go, and it is hidden when the motion ends.</summary>
		public void PlayDeath()
		{
			PlayMotion("Death");
			VBuffManager.RemoveAll();
			StartCoroutine(HideAfterMotion());
		}

		/// <summary>The fighter stands again (raised from the dead) with its HP.</summary>
		public void PlayAlive()
		{
			StopAllCoroutines();
			SetTotalActive(true);
			PlayMotion("Alive");
			SetHPVisualValue(orig.MaxHP, orig.CurrentHP);
		}

		private IEnumerator HideAfterMotion()
		{
			yield return new WaitForSeconds(MOTION_TIME);
			SetTotalActive(false);
		}

		public void SetHPVisualValue(int maxHP, int currentHP)
		{
			int hp = Mathf.Clamp(currentHP, 0, maxHP);
			UIBar.value = maxHP > 0 ? (float)hp / maxHP : 0f;
			UIBar.transform.Find("HP").GetComponent<UILabel>().text = Util.StringFormat(hp.ToString(), "/", maxHP.ToString());
		}

		/// <summary>Shows or hides the mark of a fighter that may be picked as the target.</summary>
		public void SetTargetMark(bool isShown)
		{
			UIBar.transform.Find("Target").gameObject.SetActive(isShown);
		}

		public void AddCharEffect(GameObject effect)
		{
			_charEffects.Add(effect);
		}

		public void DisposeCharEffect(GameObject effect)
		{
			_charEffects.Remove(effect);
		}

		void OnDestroy()
		{
			if (UIBar != null)
			{
				Destroy(UIBar.gameObject);
			}
		}
	}
}
