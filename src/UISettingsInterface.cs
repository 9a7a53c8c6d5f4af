using System;
using System.IO;
using Mimenia.SDK.GUI;
using UnityEngine;

/// <summary>
/// The settings window. MakeReport writes a problem report (the message, the game version and the
/// saved profile slots) to report.txt in the persistent data folder for the player to send.
/// </summary>
public class UISettingsInterface : WindowBase
{
	public static void MakeReport(string _message)
	{
		var report = "version: " + Application.version + "\ntime: " + DateTime.UtcNow.ToString("u") + "\n\n" + _message + "\n";
		for (int i = 0; i < 3; i++)
		{
			if (PlayerPrefs.HasKey("data_" + i))
				report += "\ndata_" + i + ":\n" + PlayerPrefs.GetString("data_" + i) + "\n";
		}
		var path = Path.Combine(Application.persistentDataPath, "report.txt");
		File.WriteAllText(path, report);
		Debug.Log("Report written to " + path);
	}
}
