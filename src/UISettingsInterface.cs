using System;
using System.IO;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings window. MakeReport writes a problem report (the message, the game version and the
/// saved profile slots) to report.txt in the persistent data folder for the player to send.
/// </summary>
public class UISettingsInterface : WindowBase
{
	[SerializeField] private Button closeButton;

	/// <summary>
	/// Asks whether to write a problem report (Player.ShowReportDialog).
	/// </summary>
	[SerializeField] private Button reportButton;

	private LanguageToggleButton[] languages;

	protected override void Awake()
	{
		base.Awake();
		closeButton.onClick.AddListener(() => Close());
		reportButton.onClick.AddListener(() => Player.ShowReportDialog());
	}

	/// <summary>
	/// The language toggles placed in the window choose the language; the current one is ticked.
	/// </summary>
	public override void OnOpen()
	{
		languages = GetComponentsInChildren<LanguageToggleButton>(true);
		foreach (var language in languages)
			language.OnPress = ChooseLanguage;
		ShowLanguage();
	}

	private void ChooseLanguage(LanguageCode _code)
	{
		Language.CurrentLanguage = _code;
		ShowLanguage();
	}

	private void ShowLanguage()
	{
		foreach (var language in languages)
			language.SetActive(language.myLanguage == Language.CurrentLanguage);
	}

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
