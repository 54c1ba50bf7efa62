using MELNERIO;
using Player;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void PlayerStartBuildsTheUIRootAndLogoGoesOnToLogin()
		{
			EngineHost.Reset();
			Commands.Boot();

			Assert.Equal(SceneList.Logo, SceneChanger.curScene);
			Assert.StartsWith("UI Root (2D)\n  Camera\n  UIParentTrans\n", Commands.Run("tree"));
			Assert.NotNull(Camera.main.GetComponent<UICamera>());

			Commands.Run("wait 1");
			Assert.Equal(SceneList.Login, SceneChanger.curScene);
			Assert.NotNull(GameObject.Find("UI Root (2D)/UIParentTrans"));

			// The loading screen came with the change: a hero of grade S or better, and a tip.
			string loading = Commands.Run("tree LoadingPopup");
			Assert.Matches("Name \"(Kaia|Nyra|Orin)\"", loading);
			Assert.Contains("TipBox\n      Label \"[FFFFC8]", loading);
			Commands.Run("wait 1");
			Assert.StartsWith("error", Commands.Run("tree LoadingPopup"));
		}
	}
}
