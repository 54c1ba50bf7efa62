using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The player's hero pieces (ViewNo.kPieceOfHeroView), asked for with the view's scene switch
	/// (CHAR_PIECE): a row a hero (UIDynamicDragPanel, values [id, name, pieces held, grade, pieces
	/// still to collect as text, nothing to unlock]) with its unlock button, and the button that
	/// unlocks them all. Unlocking (PopupSealUnlock) clears the hero's pieces for its grade's price.
	/// </summary>
	public class PieceOfHeroView : ContentsViewBase
	{
		private enum PART
		{
			PIECE_LIST = 1,
			UNLOCK_ALL = 2,
		}

		private enum ROW_PART
		{
			THUMBNAIL = 1,
			NAME = 2,
			COUNT = 3,
			REMAINING = 4,
			UNLOCK = 5,
		}

		private UIDynamicDragPanel _pieceList;
		private Transform _grid;
		private readonly Dictionary<GameObject, int> _rowHeroes = new Dictionary<GameObject, int>();

		protected override void OnInitialize()
		{
			_pieceList = GetPart<UIDynamicDragPanel>(PART.PIECE_LIST);
			_grid = _pieceList.transform.Find("Grid");
			_pieceList.SetFunc(SetRow);
			// By target and name, so that the copies of the row keep it.
			Dictionary<int, GameObject> template = UI.GetUIChildList<GameObject>(_grid.GetChild(0).gameObject);
			EventDelegate.Add(template[(int)ROW_PART.UNLOCK].GetComponent<UIButton>().onClick, new EventDelegate(this, "OnUnlockClick"));
			EventDelegate.Add(GetPart<UIButton>(PART.UNLOCK_ALL).onClick, OnUnlockAllClick);
		}

		public override void OpenView()
		{
			base.OpenView();
			MonoSingleton<NetHandler>.Instance.SendViewChangeMessage(res => ShowPieces(), REQUEST_KEY.PIECEOFHERO);
		}

		private void ShowPieces()
		{
			_pieceList.ClearValue();
			foreach (KeyValuePair<int, int> piece in SelfInfo.Instance.NumberPieceOfHeroDic)
			{
				BaseData.Character baseChar = Singleton<BaseData>.Instance.GetCharacter(piece.Key);
				_pieceList.SetValue(piece.Key, piece.Key, baseChar.Name, piece.Value, (int)baseChar.Grade,
					Mathf.Max(0, baseChar.PieceNumber - piece.Value).ToString(), piece.Value == 0);
			}
			_pieceList.Initialize();
		}

		private void SetRow(int index, object[] param)
		{
			GameObject row = _grid.GetChild(index).gameObject;
			// Named after its hero, so that each row can be told apart by its path.
			row.name = "Piece_" + param[0];
			_rowHeroes[row] = (int)param[0];
			Dictionary<int, GameObject> parts = UI.GetUIChildList<GameObject>(row);
			parts[(int)ROW_PART.THUMBNAIL].GetComponent<UITexture>().mainTexture = Util.GetThumbnailTexture(Singleton<BaseData>.Instance.GetCharacter((int)param[0]).ImageName);
			parts[(int)ROW_PART.NAME].GetComponent<UILabel>().text = (string)param[1];
			parts[(int)ROW_PART.COUNT].GetComponent<UILabel>().text = SelfInfo.Instance.GetNumberPieceOfHero((int)param[0]).ToString();
			parts[(int)ROW_PART.REMAINING].GetComponent<UILabel>().text = (string)param[4];
			parts[(int)ROW_PART.UNLOCK].SetActive(!(bool)param[5]);
		}

		private PopupSealUnlock OpenSealUnlock()
		{
			GameObject popup = Util.CreatePopup("Prefab/PopupSealUnlock", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
			MonoSingleton<PopupManager>.Instance.OpenPopup(popup);
			PopupSealUnlock sealUnlock = popup.GetComponent<PopupSealUnlock>();
			sealUnlock.SetDynamicPanel(_pieceList);
			return sealUnlock;
		}

		private void OnUnlockClick()
		{
			OpenSealUnlock().Initialize(_rowHeroes[UIButton.current.transform.parent.gameObject], PopupSealUnlock.EUNLOCK_TYPE.SINGLE);
		}

		/// <summary>
		/// Every hero that holds pieces, with how many.
		/// </summary>
		private void OnUnlockAllClick()
		{
			List<KeyValuePair<int, int>> pieces = new List<KeyValuePair<int, int>>();
			foreach (KeyValuePair<int, int> piece in SelfInfo.Instance.NumberPieceOfHeroDic)
			{
				if (piece.Value > 0)
				{
					pieces.Add(piece);
				}
			}
			if (pieces.Count > 0)
			{
				OpenSealUnlock().Initialize(pieces, PopupSealUnlock.EUNLOCK_TYPE.ALL);
			}
		}
	}
}
