namespace Mimenia.SDK.BannerRouter
{
	/// <summary>
	/// The fields of one entry of the banner list (its key in the list is the name in lower case).
	/// </summary>
	public enum FileParam
	{
		/// <summary>The promoted game's name.</summary>
		NAME,
		/// <summary>"banner" for the promo window, "icon" for the main interface's icon.</summary>
		TYPE,
		/// <summary>The promoted game's store page.</summary>
		LINK,
		/// <summary>The picture's file, beside the list on the server.</summary>
		FILE
	}
}
