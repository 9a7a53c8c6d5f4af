// Stand-in for Unity's ImageConversion module (Texture2D.LoadImage): nothing is drawn here, so a PNG's pixels are not decoded;
// the texture takes the size that the file's header gives.
namespace UnityEngine
{
	public static class ImageConversion
	{
		static readonly byte[] s_Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		/// <summary>False, and the texture unchanged, unless the data is a PNG file.</summary>
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < s_Png.Length; i++)
				if (data[i] != s_Png[i]) return false;
			tex.Resize(BigEndian(data, 16), BigEndian(data, 20));
			return true;
		}

		static int BigEndian(byte[] data, int at)
		{
			return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
		}
	}
}
