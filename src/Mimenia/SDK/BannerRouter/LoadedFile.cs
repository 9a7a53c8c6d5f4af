using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;

namespace Mimenia.SDK.BannerRouter
{
	/// <summary>
	/// One downloaded banner or icon: the fields of its list entry and the picture's bytes, known by
	/// the checksum of those bytes.
	/// </summary>
	public class LoadedFile
	{
		private readonly Dictionary<FileParam, string> values;
		private readonly byte[] data;
		private Texture2D texture;

		public string Checksum { get; private set; }

		public LoadedFile(Dictionary<FileParam, string> _values, byte[] _data)
		{
			values = _values;
			data = _data;
			using (MD5 md5 = MD5.Create())
			{
				Checksum = BitConverter.ToString(md5.ComputeHash(_data)).Replace("-", string.Empty).ToLowerInvariant();
			}
		}

		public string GetValue(FileParam _param)
		{
			string value;
			return values.TryGetValue(_param, out value) ? value : string.Empty;
		}

		public bool IsTextureLoaded => texture != null;

		public Texture2D Texture => texture;

		/// <summary>
		/// The picture, made from the downloaded bytes on the first call.
		/// </summary>
		public Task<Texture2D> GetTextureAsync()
		{
			if (texture == null)
			{
				var loaded = new Texture2D(2, 2);
				if (loaded.LoadImage(data))
				{
					texture = loaded;
				}
			}
			return Task.FromResult(texture);
		}
	}
}
