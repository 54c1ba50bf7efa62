using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The tooltip of what it sits on: a click shows its texts (a name, then a description), a line
	/// each, in the tooltip box (UIPrefab/TooltipBox, one for the scene), and the next click hides it.
	/// </summary>
	public class Tooltip : MonoBehaviour
	{
		private static GameObject _box;
		private static Tooltip _shownBy;

		private object[] _param = new object[0];

		public void InitParam()
		{
			_param = new object[0];
			Hide();
		}

		public void SetParam(params object[] param)
		{
			_param = param;
		}

		private void OnClick()
		{
			if (IsShown())
			{
				Hide();
				return;
			}
			if (_box == null)
			{
				_box = Util.CreatePrefabOnUI("UIPrefab/TooltipBox", false);
			}
			_box.transform.Find("Label").GetComponent<UILabel>().text = string.Join("\n", _param);
			_box.SetActive(true);
			_shownBy = this;
		}

		private void OnDisable()
		{
			Hide();
		}

		private bool IsShown()
		{
			return _box != null && _box.activeSelf && _shownBy == this;
		}

		private void Hide()
		{
			if (IsShown())
			{
				_box.SetActive(false);
				_shownBy = null;
			}
		}
	}
}
