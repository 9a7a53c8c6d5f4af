/// <summary>
/// The festival place: a tap opens its window, which repairs, starts or shows the festival.
/// </summary>
public class EntityFestival : EntityWithWindow<UIFestivalInterface>
{
}
