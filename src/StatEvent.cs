/// <summary>
/// Tag set for ordinary events; each value is also the key under which Statistics caches the
/// handles that accept it, so values must stay unique across this class and StatPurchaseEvent.
/// </summary>
[System.Serializable]
public class StatEvent : CustomEnum<string>
{
    public const string PAYMENT = "PAYMENT"; // EN: Покупка за реальные деньги
    public const string AD = "AD"; // EN: Просмотр рекламы
    public const string EVENT = "EVENT"; // EN: Событие

    public const string LEVEL = "LEVEL"; // EN: Уровень
    public const string FIRST = "FIRST"; // EN: Первый запуск
    public const string LOGIN = "LOGIN"; // EN: Запуск

    public const string BANNER_SHOW = "BANNER_SHOW"; // EN: Кросс-промо Запуск баннер
    public const string BANNER_STORE = "BANNER_STORE"; // EN: Кросс-промо Магазин баннер
    public const string BANNER_INSTALL = "BANNER_INSTALL"; // EN: Кросс-промо Установка баннер

    public const string ICON_SHOW = "ICON_SHOW"; // EN: Кросс-промо Запуск иконка
    public const string ICON_STORE = "ICON_STORE"; // EN: Кросс-промо Магазин иконка
    public const string ICON_INSTALL = "ICON_INSTALL"; // EN: Кросс-промо Установка иконка
    public const string ICON_GAME = "ICON_GAME"; // EN: Кросс-промо Игра иконка

    /// <summary>
    /// Values and Names must list the same constants in the same order; CacheEvents only builds
    /// routes for tags present in Values.
    /// </summary>
    public static readonly string[] Values = new string[] { PAYMENT, AD, EVENT, LEVEL, FIRST, LOGIN, BANNER_SHOW, BANNER_STORE, BANNER_INSTALL, ICON_SHOW, ICON_STORE, ICON_INSTALL, ICON_GAME };
    public static readonly string[] Names = new string[] { "PAYMENT", "AD", "EVENT", "LEVEL", "FIRST", "LOGIN", "BANNER_SHOW", "BANNER_STORE", "BANNER_INSTALL", "ICON_SHOW", "ICON_STORE", "ICON_INSTALL", "ICON_GAME" };
}
