using LitJson;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The client's settings: the servers' addresses and the build's flags, read once from the
	/// settings file Resources/Config/ServerConfig.json (a resources overlay may put another one
	/// in its place).
	/// </summary>
	public class RGConfigHandler : Singleton<RGConfigHandler>
	{
		public class ConfigData
		{
			public string loginServerURL;
			public string gameServerURL;
			public string couponServerURL;
			public string billingServerURL;
			public bool isReviewVersion;
			/// <summary>
			/// 5 is the live build: cheat commands in the chat stay off.
			/// </summary>
			public int devMode;
			/// <summary>
			/// When true, scene switches first check the asset bundles' versions.
			/// </summary>
			public bool downloadBundle;
		}

		private const string CONFIG_PATH = "Config/ServerConfig";

		public ConfigData configData;

		public RGConfigHandler()
		{
			TextAsset configFile = Resources.Load<TextAsset>(CONFIG_PATH);
			configData = JsonMapper.ToObject<ConfigData>(configFile.text);
		}

		public string LoginServerURL { get { return configData.loginServerURL; } }

		public string GameServerURL { get { return configData.gameServerURL; } }

		public string CouponServerURL { get { return configData.couponServerURL; } }

		public string BillingServerURL { get { return configData.billingServerURL; } }

		public bool IsReviewVersion { get { return configData.isReviewVersion; } }
	}
}
