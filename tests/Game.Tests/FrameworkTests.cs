/*
 * Checks UI framework rules in a Lobby booted by Commands.Boot: child lookup by the number that
 * starts a name, the Escape key stepping back through popups and views, and MessagePopup calling
 * named methods on a receiver. StartLobby can first write prefab layouts into a temporary resource
 * overlay. xUnit builds a new instance for each test and calls Dispose after it, which removes
 * that overlay so later tests load the normal resources.
 */
using System.Collections.Generic;
using System.IO;
using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules the screens rest on, in a Lobby started as the player starts it.
	/// </summary>
	public class FrameworkTests : System.IDisposable
	{
		/// <summary>
		/// Set only when StartLobby is given layouts; null tells Dispose there is nothing to
		/// remove.
		/// </summary>
		private string _overlay;

		/// <summary>
		/// Keeps what MessagePopup sends it.
		/// </summary>
		public class Receiver : MonoBehaviour
		{
			/// <summary>
			/// MessagePopup reaches the methods below by the names passed to it, which is why they
			/// can stay private.
			/// </summary>
			public List<string> calls = new List<string>();

			void OnAnswer(object param)
			{
				calls.Add("OnAnswer " + param);
			}

			void OnRefuse()
			{
				calls.Add("OnRefuse");
			}
		}

		/// <summary>
		/// Starts a Lobby with the given prefab layouts (path, text, ...) in a resource overlay that
		/// Dispose takes away again.
		/// </summary>
		private void StartLobby(params string[] layouts)
		{
			// The reset comes before the overlay is added and before the boot, so the Lobby loads
			// with the layouts in place.
			EngineHost.Reset();
			if (layouts.Length > 0)
			{
				// A new Guid in the folder name gives each test its own overlay folder.
				_overlay = Path.Combine(Path.GetTempPath(), "fw-tests-" + System.Guid.NewGuid().ToString("N"));
				// layouts holds pairs, a resource path and then its text, hence the step of 2; the
				// path may name folders, which are created before the write.
				for (int i = 0; i < layouts.Length; i += 2)
				{
					string file = Path.Combine(_overlay, layouts[i] + ".prefab");
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					File.WriteAllText(file, layouts[i + 1]);
				}
				EngineHost.ResourceOverlays.Add(_overlay);
			}
			Commands.Boot(new[] { "Lobby" });
		}

		public void Dispose()
		{
			if (_overlay != null)
			{
				EngineHost.ResourceOverlays.Remove(_overlay);
				// true deletes the folder together with every prefab written into it.
				Directory.Delete(_overlay, true);
			}
		}

		[Fact]
		public void GetUIChildListKeysChildrenByTheNumberStartingTheirNames()
		{
			StartLobby();
			GameObject parent = new GameObject("Parts");
			foreach (string name in new[] { "01_Button", "2_Label", "Title", "10_Icon" })
			{
				new GameObject(name).transform.SetParent(parent.transform, false);
			}
			parent.transform.Find("01_Button").gameObject.AddComponent<UIButton>();
			parent.transform.Find("10_Icon").gameObject.AddComponent<UIButton>();

			// Only names that start with a number are keyed: 01_Button gives 1, 2_Label 2, 10_Icon
			// 10, and Title is left out; 10 comes after 2, so the keys are ordered as numbers, not
			// as text.
			Assert.Equal(new[] { 1, 2, 10 }, UI.GetUIChildList<GameObject>(parent).Keys);
			Assert.Equal("2_Label", UI.GetUIChildList<GameObject>(parent)[2].name);
			// With UIButton as the type, only children carrying that component are kept, so
			// 2_Label drops out.
			Assert.Equal(new[] { 1, 10 }, parent.GetUIChildList<UIButton>().Keys);
		}

		[Fact]
		public void BackButtonClosesTheTopPopupThenTheViewAndReopensTheViewBefore()
		{
			StartLobby(
				"View/ShopView", "ShopView  ContentsViewBase\n  01_Title  UILabel(text=Shop)\n",
				"View/MailBox", "MailBox  ContentsViewBase\n  01_Title  UILabel(text=Mail)\n",
				"Popup/HelpPopup", "HelpPopup  PopupBase\n  01_Text  UILabel(text=Help)\n");
			ContentsViewBase.GetView(ViewNo.kShopView).OpenView();
			ContentsViewBase.GetView(ViewNo.kMailBox).OpenView();
			PopupBase.GetPopup(PopupUINo.kHelpPopup).OpenDefaultPopup();
			// Opening MailBox hides ShopView, which the second Escape must bring back.
			Assert.False(ContentsViewBase.GetView(ViewNo.kShopView).gameObject.activeSelf);

			Commands.Run("key Escape");
			Assert.Null(PopupBase.current);
			Assert.Equal(ViewNo.kMailBox, ContentsViewBase.CurrentView.ViewNo);

			Commands.Run("key Escape");
			Assert.False(ContentsViewBase.GetView(ViewNo.kMailBox).gameObject.activeSelf);
			Assert.Equal(ViewNo.kShopView, ContentsViewBase.CurrentView.ViewNo);
			Assert.Contains("ShopView\n      01_Title \"Shop\"", Commands.Run("tree"));
		}

		[Fact]
		public void MessagePopupButtonClosesItAndCallsTheNamedMethodOnItsReceiver()
		{
			StartLobby();
			Receiver receiver = new GameObject("Receiver").AddComponent<Receiver>();
			// The yes button passes 7 to OnAnswer; the no button would call OnRefuse.
			MessagePopup.YesNo("Sure?", "Yes", "No", receiver.gameObject, "OnAnswer", 7, receiver.gameObject, "OnRefuse");

			// The click command answers "ok" when it found and clicked the button.
			Assert.Equal("ok", Commands.Run("click UIParentTrans/MessagePopup/03_Yes"));

			Assert.Equal(new[] { "OnAnswer 7" }, receiver.calls);
			Assert.Null(GameObject.Find("UI Root (2D)/UIParentTrans/MessagePopup"));
			Assert.False(MonoSingleton<PopupManager>.Instance.PopupOn());
		}
	}
}
