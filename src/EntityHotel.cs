/// <summary>
/// The hotel of the ship's tourists: a tap opens its window, where it is upgraded.
/// </summary>
public class EntityHotel : EntityWithWindow<UIHotelInterface>
{
}
