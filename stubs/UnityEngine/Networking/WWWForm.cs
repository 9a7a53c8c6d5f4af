// Stand-in for UnityEngine.WWWForm: the fields of a POST, sent url-encoded, or as multipart/form-data once it holds binary data.
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Keeps text and binary fields in order. ToContent url-encodes a text-only form, so a set to 1
	/// and b set to "x y" send a=1&amp;b=x+y. It switches to multipart once any binary field
	/// exists.
	/// </summary>
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		internal HttpContent ToContent()
		{
			if (files.Count == 0)
			{
				StringBuilder body = new StringBuilder();
				foreach (KeyValuePair<string, string> field in fields)
				{
					body.Append(body.Length > 0 ? "&" : string.Empty).Append(WebUtility.UrlEncode(field.Key)).Append('=').Append(WebUtility.UrlEncode(field.Value));
				}
				return new StringContent(body.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
			}
			MultipartFormDataContent multipart = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in fields)
			{
				multipart.Add(new StringContent(field.Value, Encoding.UTF8), field.Key);
			}
			foreach (KeyValuePair<string, byte[]> file in files)
			{
				multipart.Add(new ByteArrayContent(file.Value), file.Key, file.Key + ".dat");
			}
			return multipart;
		}
	}
}
