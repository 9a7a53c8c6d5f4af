/// <summary>
/// An object that answers a tap on the map (the camera's click finds it on the collider hit).
/// </summary>
public interface IClickable
{
	void OnTap();
}
