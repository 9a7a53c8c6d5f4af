namespace Mimenia.SDK.Networking
{
	/// <summary>
	/// What a request asks of the profile server (form field "action").
	/// </summary>
	public enum ServerModeName
	{
		SAVE,
		LOAD,
		ProfileExistLoad
	}
}
