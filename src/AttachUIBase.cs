using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A panel that several views share (the hero inventory, the hero deck), found by its
	/// AttachUINo. GetView makes it once from the prefab "Attach/" + the AttachUINo's name
	/// (AttachUINo.HeroDeck: Attach/HeroDeck), hidden under UIParentTrans; a view shows it inside
	/// itself with Attach and gives it back with Detach.
	/// </summary>
	public class AttachUIBase : MonoBehaviour
	{
		private static Dictionary<AttachUINo, AttachUIBase> _views = new Dictionary<AttachUINo, AttachUIBase>();

		public static T GetView<T>(AttachUINo attachNo) where T : AttachUIBase
		{
			AttachUIBase view;
			if (!_views.TryGetValue(attachNo, out view) || view == null)
			{
				view = Util.CreatePrefabOnUI("Attach/" + attachNo, false).GetComponent<AttachUIBase>();
				_views[attachNo] = view;
			}
			return view as T;
		}

		public void Attach(Transform parent)
		{
			transform.SetParent(parent, false);
			transform.localPosition = Vector3.zero;
			gameObject.SetActive(true);
		}

		public void Detach()
		{
			gameObject.SetActive(false);
			GameObject uiParent = GameObject.Find("UIParentTrans");
			transform.SetParent(uiParent != null ? uiParent.transform : null, false);
		}

		public void SetAttachViewLocalPosition(Vector3 localPos)
		{
			transform.localPosition = localPos;
		}
	}
}
