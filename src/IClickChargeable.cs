/// <summary>
/// An object that also answers a press held on it (a map object: it starts dragging).
/// </summary>
public interface IClickChargeable
{
}
