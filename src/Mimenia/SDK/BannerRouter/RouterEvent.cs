/*
 * Router event kinds stored as one byte, counting upward from NONE at zero.
 */
namespace Mimenia.SDK.BannerRouter
{
	public enum RouterEvent : byte
	{
		NONE = 0,
		FIRST,
		LOGIN,
		SHOWB,
		CLICK,
		SEX,
		BDATE,
		BUY,
		LEVEL,
		REMOTECONFIG
	}
}
