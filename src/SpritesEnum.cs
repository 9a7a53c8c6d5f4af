/// <summary>
/// The price sprites of the shop, in the order of ShopWindow's sprites.
/// </summary>
public enum SpritesEnum
{
	People,
	MaxPeople
}
