using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Keeps everything drawn under this object (an effect's particles and meshes) in front of a
	/// widget: each frame the renderers below it sort one above the widget's depth.
	/// </summary>
	public class UISortBehaviorApplyAllChild : MonoBehaviour
	{
		public UIWidget widgetInFrontOfMe;

		private void LateUpdate()
		{
			if (widgetInFrontOfMe == null)
			{
				return;
			}
			foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>(true))
			{
				childRenderer.sortingOrder = widgetInFrontOfMe.depth + 1;
			}
		}
	}
}
