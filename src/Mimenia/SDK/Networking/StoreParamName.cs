namespace Mimenia.SDK.Networking
{
	/// <summary>
	/// Names of the request parameters; makeRequest sends each as a form field of its lower-case name.
	/// </summary>
	public enum StoreParamName
	{
		UserId,
		Mode,
		ID
	}
}
