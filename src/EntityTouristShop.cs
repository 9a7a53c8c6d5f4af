/// <summary>
/// The shop where the ship's tourists buy: a tap opens its upgrades.
/// </summary>
public class EntityTouristShop : EntityWithWindow<UIUpgradeTouristShopInterface>
{
}
