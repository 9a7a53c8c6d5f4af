// Stands in for the game's profile server (not part of this code): an HTTP listener on 127.0.0.1 that keeps the uploaded
// profile zips by user id and answers the requests that ServerDataTransfer/zipLoader/Player make, in the forms they read.
// Form field "action" is the ServerModeName; the user id comes as "id", "userid" or "mode" (as the callers send it).
//   SAVE: keeps the "file" part (the zip) with the save time and the level read from it (the time it came when the zip
//         holds no save time) -> "OK"
//   LOAD: the kept zip, or "-" when there is none
//   ProfileExistLoad: "serverTime:saveTime:level" in Unix seconds, or "-" when there is none
// A GET answers with a file of its content folder (the banner list and pictures: stubs/Server/files, copied beside the
// program), by the path under the address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public class ProfileServer : IDisposable
	{
		private class Profile
		{
			public byte[] Zip;
			public DateTime Time;
			public int Level;
		}

		private readonly Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly string files = Path.Combine(AppContext.BaseDirectory, "Server", "files");

		/// <summary>The address to give ServerConfig.uServer (or the CITYBUILDER_SERVER setting).</summary>
		public string Url { get; private set; }

		/// <summary>Listens on 127.0.0.1:_port (a free port if 0); keeps the profiles in _folder too if it is given.</summary>
		public ProfileServer(int _port = 0, string _folder = null)
		{
			if (_port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				_port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			folder = _folder;
			if (folder != null)
			{
				Directory.CreateDirectory(folder);
				foreach (string file in Directory.GetFiles(folder, "*.zip"))
				{
					string id = Path.GetFileNameWithoutExtension(file);
					profiles[id] = Read(File.ReadAllBytes(file), id, File.GetLastWriteTimeUtc(file));
				}
			}
			Url = "http://127.0.0.1:" + _port + "/cb/";
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(Serve);
		}

		public void Dispose()
		{
			listener.Close();
		}

		private async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					byte[] answer = context.Request.HttpMethod == "GET" ? ServeFile(context.Request.Url.AbsolutePath) : Answer(ReadForm(context.Request));
					context.Response.ContentLength64 = answer.Length;
					context.Response.OutputStream.Write(answer, 0, answer.Length);
				}
				catch (Exception e)
				{
					context.Response.StatusCode = 500;
					byte[] text = Encoding.UTF8.GetBytes(e.Message);
					context.Response.OutputStream.Write(text, 0, text.Length);
				}
				context.Response.Close();
			}
		}

		private byte[] Answer(Dictionary<string, byte[]> _form)
		{
			string id = Field(_form, "id") ?? Field(_form, "userid") ?? Field(_form, "mode");
			Profile profile;
			lock (profiles)
			{
				profiles.TryGetValue(id ?? string.Empty, out profile);
			}
			switch (Field(_form, "action"))
			{
				case "SAVE":
					byte[] zip;
					if (string.IsNullOrEmpty(id) || !_form.TryGetValue("file", out zip))
					{
						throw new InvalidDataException("SAVE needs a user id and a file");
					}
					profile = Read(zip, id, DateTime.UtcNow);
					lock (profiles)
					{
						profiles[id] = profile;
						if (folder != null)
						{
							File.WriteAllBytes(Path.Combine(folder, id + ".zip"), zip);
						}
					}
					return Encoding.UTF8.GetBytes("OK");
				case "LOAD":
					return profile == null ? Encoding.UTF8.GetBytes("-") : profile.Zip;
				case "ProfileExistLoad":
					if (profile == null)
					{
						return Encoding.UTF8.GetBytes("-");
					}
					return Encoding.UTF8.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ":" + new DateTimeOffset(profile.Time).ToUnixTimeSeconds() + ":" + profile.Level);
				default:
					throw new InvalidDataException("unknown action");
			}
		}

		/// <summary>The file at the path under the address, in the content folder.</summary>
		private byte[] ServeFile(string _path)
		{
			string path = Path.GetFullPath(Path.Combine(files, _path.Substring(new Uri(Url).AbsolutePath.Length)));
			if (!path.StartsWith(files + Path.DirectorySeparatorChar) || !File.Exists(path))
			{
				throw new FileNotFoundException("no file " + _path);
			}
			return File.ReadAllBytes(path);
		}

		private static string Field(Dictionary<string, byte[]> _form, string _name)
		{
			byte[] value;
			return _form.TryGetValue(_name, out value) ? Encoding.UTF8.GetString(value) : null;
		}

		/// <summary>A profile zip with its save time ("last", else the time it came) and its level ("lvl").</summary>
		private static Profile Read(byte[] _zip, string _id, DateTime _came)
		{
			long last;
			int level;
			return new Profile
			{
				Zip = _zip,
				Time = long.TryParse(ReadEntry(_zip, _id, "last"), out last) ? DateTime.FromBinary(last).ToUniversalTime() : _came,
				Level = int.TryParse(ReadEntry(_zip, _id, "lvl"), out level) ? level : 0
			};
		}

		/// <summary>An entry of a profile zip, opened as zipLoader opens it (with its password, names in code page 437).</summary>
		private static string ReadEntry(byte[] _zip, string _id, string _name)
		{
			using (Pathfinding.Ionic.Zip.ZipInputStream zip = new Pathfinding.Ionic.Zip.ZipInputStream(new MemoryStream(_zip)))
			{
				zip.Password = @"\dev\test\" + _id + ";";
				Ionic.Zip.ZipEntry entry;
				while ((entry = zip.GetNextEntry()) != null)
				{
					if (entry.FileName == _name)
					{
						return new StreamReader(zip).ReadToEnd();
					}
				}
			}
			return null;
		}

		/// <summary>Reads an url-encoded or multipart form into name -> bytes.</summary>
		private static Dictionary<string, byte[]> ReadForm(HttpListenerRequest _request)
		{
			MemoryStream body = new MemoryStream();
			_request.InputStream.CopyTo(body);
			byte[] data = body.ToArray();
			Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
			string type = _request.ContentType ?? string.Empty;
			int b = type.IndexOf("boundary=", StringComparison.Ordinal);
			if (b < 0)
			{
				foreach (string pair in Encoding.ASCII.GetString(data).Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
					{
						form[WebUtility.UrlDecode(pair.Substring(0, eq))] = Encoding.UTF8.GetBytes(WebUtility.UrlDecode(pair.Substring(eq + 1)));
					}
				}
				return form;
			}
			byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'));
			int pos = IndexOf(data, boundary, 0);
			while (pos >= 0)
			{
				int start = pos + boundary.Length + 2;
				int next = IndexOf(data, boundary, start);
				if (next < 0)
				{
					break;
				}
				int headersEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				string headers = Encoding.UTF8.GetString(data, start, headersEnd - start);
				int n = headers.IndexOf("name=", StringComparison.Ordinal) + 5;
				string name = headers.Substring(n).Split(';', '\r')[0].Trim('"');
				int contentStart = headersEnd + 4;
				byte[] content = new byte[next - 2 - contentStart];
				Array.Copy(data, contentStart, content, 0, content.Length);
				form[name] = content;
				pos = next;
			}
			return form;
		}

		private static int IndexOf(byte[] _data, byte[] _what, int _from)
		{
			for (int i = _from; i <= _data.Length - _what.Length; i++)
			{
				int j = 0;
				while (j < _what.Length && _data[i + j] == _what[j])
				{
					j++;
				}
				if (j == _what.Length)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
