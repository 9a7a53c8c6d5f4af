using System.IO;

namespace Mimenia.SDK.UserData
{
	/// <summary>
	/// Stream helpers of the profile zip (zipLoader).
	/// </summary>
	public static class StreamUtils
	{
		/// <summary>
		/// Copies the rest of _source into _destination through _buffer.
		/// </summary>
		public static void Copy(Stream _source, Stream _destination, byte[] _buffer)
		{
			int read;
			while ((read = _source.Read(_buffer, 0, _buffer.Length)) > 0)
			{
				_destination.Write(_buffer, 0, read);
			}
		}
	}
}
