/// <summary>
/// Tag set for payment-style events; values must not collide with StatEvent values.
/// </summary>
public class StatPurchaseEvent : CustomEnum<string>
{
    public const string inapp_valid = "inapp_valid"; // EN: Покупка за реальные деньги
    public const string ad_reward = "ad_reward"; // EN: Просмотр рекламы

    /// <summary>
    /// Values and Names must stay in the same order.
    /// </summary>
    public static readonly string[] Values = new string[] { inapp_valid, ad_reward };
    public static readonly string[] Names = new string[] { "inapp_valid", "ad_reward" };
}
