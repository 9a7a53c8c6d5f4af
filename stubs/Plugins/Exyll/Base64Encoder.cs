// Stand-in for the Exyll base encoders' Base64Encoder, which zipLoader falls back on when Convert.FromBase64String rejects a
// saved string: it decodes the standard base64 alphabet, skipping any other character (padding, line breaks, spaces) and
// dropping the incomplete bits at the end.
namespace Exyll
{
	public class Base64Encoder
	{
		const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

		public static byte[] FromBase64String(string s)
		{
			var bytes = new System.Collections.Generic.List<byte>(s.Length * 3 / 4);
			int buffer = 0, bits = 0;
			foreach (char c in s)
			{
				int value = Alphabet.IndexOf(c);
				if (value < 0) continue;
				buffer = (buffer << 6) | value;
				bits += 6;
				if (bits >= 8)
				{
					bits -= 8;
					bytes.Add((byte)(buffer >> bits));
					buffer &= (1 << bits) - 1;
				}
			}
			return bytes.ToArray();
		}
	}
}
