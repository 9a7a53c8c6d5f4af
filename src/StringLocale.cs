using System;

/// <summary>
/// A text set in the inspector by its locale key (Tag); it reads as the localized text.
/// </summary>
[Serializable]
public class StringLocale
{
    public string Tag;

    public StringLocale(string _tag)
    {
        Tag = _tag;
    }

    public static implicit operator StringLocale(string _tag)
    {
        return new StringLocale(_tag);
    }

    public static implicit operator string(StringLocale _string)
    {
        return _string == null ? null : Language.Get(_string.Tag);
    }

    public override string ToString()
    {
        return this;
    }
}

public static class _StringLocale
{
    public static bool IsAssigned(this StringLocale _string)
    {
        return _string != null && !string.IsNullOrEmpty(_string.Tag);
    }
}
