/*
 * Static networking settings: a server base address, relative path segments, profile storage
 * flags, timeouts and a salt value. The base address comes from the CITYBUILDER_SERVER environment
 * variable, with a local fallback. SavedParams builds a new MessageArgs on every read, holding the
 * current player's user id.
 */
namespace Mimenia.SDK.Networking
{
	public static class ServerConfig
	{
		public const string EDITOR_SERVER_FOLDER_FORMAT = "/Resources/Islands/";
		private const string TEST_ENEMY_ID = "0";

		public static MessageArgs SavedParams {
			get {
				MessageArgs args = new MessageArgs();
				args.Add(StoreParamName.UserId, Player.Current.UserId);
				return args;
			}
		}

		/// <summary>
		/// Read once, when the class is first used. The fallback applies only when the lookup
		/// returns null.
		/// </summary>
		public static string uServer = System.Environment.GetEnvironmentVariable("CITYBUILDER_SERVER") ?? "http://127.0.0.1:8317/cb/";
		public static string uProfile = "profiles/";
		public static string uStatistic = "statistic/";
		public static string uOffers = "offers/";
		public static string uPayCheck = string.Empty;
		public static string contentURL = "http://content.example/content/";

		public static bool storeProfileOnServer = true;
		public static bool storeLocalProfile = true;

		public static readonly float LOADING_TIMEOUT = 10f;
		public static readonly float REPEAT_TIMEOUT = 5f;

		public static string Sole = "YOUR_SALT";
	}
}
