using System.Collections.Generic;
using UnityEngine;

public enum LanguageCode
{
    EN,
}

/// <summary>
/// The game's texts by key, from the locale file of the current language (Resources "Locale/&lt;code&gt;",
/// a JSON object of key to text). A key with no text shows the key itself.
/// </summary>
public static class Language
{
    private static readonly List<LanguageReciever> recievers = new List<LanguageReciever>();
    private static LanguageCode currentLanguage = LanguageCode.EN;
    private static JsonObject texts;

    /// <summary>
    /// Setting it loads that language's texts and tells every enabled LanguageReciever.
    /// </summary>
    public static LanguageCode CurrentLanguage
    {
        get { return currentLanguage; }
        set
        {
            currentLanguage = value;
            texts = Load(value);
            foreach (var reciever in recievers.ToArray())
                reciever.ChangedLanguage(value);
        }
    }

    /// <summary>
    /// The text for the key, with "{0}", "{1}"... replaced by the arguments.
    /// </summary>
    public static string Get(string _key, params string[] _args)
    {
        if (_key == null)
            return null;
        if (texts == null)
            texts = Load(currentLanguage);
        string text = texts.Get(_key, _key);
        for (int i = 0; _args != null && i < _args.Length; i++)
            text = text.Replace("{" + i + "}", _args[i]);
        return text;
    }

    private static JsonObject Load(LanguageCode _code)
    {
        var asset = Resources.Load<TextAsset>("Locale/" + _code);
        JsonObject result = asset != null ? JsonObject.FromJson(asset.text) : null;
        if (result == null)
            Debug.LogError("No locale file for " + _code);
        return result ?? new JsonObject();
    }

    internal static void Register(LanguageReciever _reciever, bool _on)
    {
        recievers.Remove(_reciever);
        if (_on)
            recievers.Add(_reciever);
    }
}

/// <summary>
/// A component that follows the current language while it is enabled.
/// </summary>
public abstract class LanguageReciever : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        Language.Register(this, true);
    }

    protected virtual void OnDisable()
    {
        Language.Register(this, false);
    }

    public abstract void ChangedLanguage(LanguageCode _code);
}
