using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the text of its key on the Text component beside it, in the current language.
/// </summary>
[RequireComponent(typeof(Text))]
public class UILocale : LanguageReciever
{
    [SerializeField]
    private string key;

    protected override void OnEnable()
    {
        base.OnEnable();
        ChangedLanguage(Language.CurrentLanguage);
    }

    public override void ChangedLanguage(LanguageCode _code)
    {
        GetComponent<Text>().text = Language.Get(key);
    }
}
