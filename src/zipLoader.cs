/*
 * Packs a string-to-string map into a password-protected zip tied to a user ID, and unpacks such a
 * zip into loaded. The zip goes either to a server over WWW, where save posts it and Load fetches
 * it, or to PlayerPrefs as Base64 through saveToPref and loadFromPref. Callers poll working,
 * doneNorm and errorText as shared status. Load clears loaded first, while loadFromPref merges
 * into it. Packing and unpacking must use the same ID, because the password is built from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Mimenia.SDK.Networking;
using Mimenia.SDK.UserData;
using UnityEngine;
using Exyll;

public class zipLoader
{
	/// <summary>
	/// Joined with the ID and a trailing semicolon to form the zip password, the same way in getZip
	/// and LoadZip.
	/// </summary>
	private static readonly string passwordPrefix = @"\dev\test\";

	public bool working;
	/// <summary>
	/// Set true only when the last save, Load or loadFromPref finished without a transport error,
	/// and each of them overwrites it.
	/// </summary>
	public bool doneNorm;
	private const float LOADING_TIMEOUT = 10.0f;  // sec

    /// <summary>
    /// Maps each entry name, with .txt removed, to its UTF-8 text.
    /// </summary>
    public Dictionary<string, string> loaded = new Dictionary<string, string>();
	public string errorText = "";

	public zipLoader()
	{
	}

	/// <summary>
	/// Adds every entry to loaded, overwriting keys already there, and always returns true.
	/// Exceptions from the zip reader are not caught here.
	/// </summary>
	public bool LoadZip( byte[] pData, string FBID )
	{
		Stream zipData = new MemoryStream();
		BinaryWriter writer = new BinaryWriter( zipData );
		writer.Write( pData);
		writer.Flush();
		zipData.Position = 0;
		zipData.Seek( 0, System.IO.SeekOrigin.Begin );

		var content = new MemoryStream();
		var zip = new Pathfinding.Ionic.Zip.ZipInputStream( zipData );
		zip.Password = passwordPrefix + FBID + ";";
		var entry = zip.GetNextEntry();
		var buf = new byte[4096];

		while (entry != null) {
			string fileName = entry.FileName;
			content = new MemoryStream();
			StreamUtils.Copy(zip, content, buf);
			content.Position = 0;
			content.Seek( 0, System.IO.SeekOrigin.Begin );
			byte[] contentBytes = new byte[ content.Length ];
			content.Read( contentBytes, 0, (int)content.Length );
			string text = System.Text.Encoding.UTF8.GetString( contentBytes );

			// Replace strips every .txt, so entries a.txt and a both land on key a, and the later
			// one wins.
			loaded[fileName.Replace(".txt", string.Empty)] = text;

			content.Dispose();
			entry = zip.GetNextEntry();
		}

		zipData.Dispose();
		return true;
	}

	/// <summary>
	/// Sends the zip as the form field file. working is not touched here, and on success errorText
	/// keeps its old value.
	/// </summary>
	public IEnumerator save( string baseURL, string pUserID, Dictionary<string, string> pData, MessageArgs pParams )
	{
		doneNorm = false;

		byte[] bytes = getZip(pUserID, pData);

        WWWForm form = ServerDataTransfer.makeRequest(ServerModeName.SAVE, pParams);
        form.AddBinaryData("file", bytes);

        WWW w = new WWW(baseURL, form);

		yield return w;
		if (!string.IsNullOrEmpty(w.error))
		{
			errorText = w.error;
		}
		else
		{
			doneNorm = true;
		}
	}

	public IEnumerator Load( string pUrl, string FBID )
	{
        float loadingTime = 0.0f;

		working = true;
		loaded.Clear();

        // A random rid value makes each request URL differ.
        string url = pUrl + "?rid=" + UnityEngine.Random.value.ToString();
        MessageArgs msgArg = new MessageArgs();
        msgArg.Add(StoreParamName.ID, FBID);

		WWW www = new WWW(url, ServerDataTransfer.makeRequest(ServerModeName.LOAD, msgArg));

        yield return www;

        while (!www.isDone && loadingTime < LOADING_TIMEOUT)
        {
            loadingTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

		doneNorm = false;
		if( !string.IsNullOrEmpty( www.error ) )
		{
			errorText = www.error;
			loaded.Clear();
			working = false;

			yield break;
		}

		// A body of - means no stored data, which gives doneNorm true and an empty loaded.
		if( www.text == "-" )
		{
			errorText = www.error;
			doneNorm = true;
			loaded.Clear();
			working = false;

			yield break;
		}

		// A body of + leaves doneNorm false and loaded empty, because loaded was cleared at the
		// start.
		if( www.text == "+" )
		{
			working = false;
			yield break;
		}

		doneNorm = LoadZip( www.bytes, FBID );
		working = false;
	}

	/// <summary>
	/// Writes one entry per pair, named by its key, and a null value is stored as empty text.
	/// </summary>
	public byte[] getZip( string fbID, Dictionary<string,string> pData )
	{
		var output = new MemoryStream();
		var outputZip = new Pathfinding.Ionic.Zip.ZipOutputStream(output);
		outputZip.CompressionLevel = Pathfinding.Ionic.Zlib.CompressionLevel.BestSpeed;
		outputZip.EnableZip64 = Pathfinding.Ionic.Zip.Zip64Option.Never;
		outputZip.Password = passwordPrefix + fbID + ";";

		foreach( var pair in pData )
		{
			outputZip.PutNextEntry(pair.Key);
			MemoryStream inputZip = new MemoryStream();
			var bytes = System.Text.Encoding.UTF8.GetBytes(pair.Value ?? string.Empty);
			inputZip.Write( bytes, 0, bytes.Length);
			inputZip.Position = 0;
			StreamUtils.Copy(inputZip, outputZip, new byte[4096]);
			inputZip.Close();
		}

		// LoadZip keeps every entry, so this one comes back as key _fix, holding fix, beside the
		// caller's keys.
		outputZip.PutNextEntry("_fix");
		var fixTest = new MemoryStream();
		var fixBytes = System.Text.Encoding.UTF8.GetBytes("fix");
		fixTest.Write(fixBytes, 0, fixBytes.Length);
		fixTest.Position = 0;
		StreamUtils.Copy(fixTest, outputZip, new byte[4096]);
		fixTest.Close();

		output.Position = 0;
		var reader = new BinaryReader( output );
		var outZip = reader.ReadBytes( (int)(output.Length) );

		outputZip.Close();
		output.Close();

		return outZip;
	}

	public void saveToPref( string fbID, Dictionary<string,string> pData, string _key = "data" )
	{
		var outZip = getZip( fbID, pData );

		var data64 = Convert.ToBase64String( outZip );

		PlayerPrefs.SetString( _key, data64 );
	}

	/// <summary>
	/// Returns the loaded field itself, so a later Load or LoadZip changes the dictionary the
	/// caller holds.
	/// </summary>
	public Dictionary<string, string> loadFromPref( string fbID, string _key = "data", string pFileName = "" )
	{
		if (PlayerPrefs.HasKey(_key))
		{
			string data64 = PlayerPrefs.GetString(_key);

			byte[] outZip;
			try
			{
				// If this throws for any reason, the second decoder is tried.
				outZip = Convert.FromBase64String(data64);
			}
			catch
			{
				outZip = Base64Encoder.FromBase64String(data64);
			}

			doneNorm = LoadZip(outZip, fbID);
			working = false;
		}
		else
		{
			loaded.Clear();
			doneNorm = false;
			working = false;
		}

		return loaded;
	}
}
