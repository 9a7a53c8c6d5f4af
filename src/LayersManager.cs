/// <summary>
/// The project's physics layers: the map objects that the camera's click ray hits, and the clickers.
/// </summary>
public static class LayersManager
{
	public const int clickableLayer = 8;
	public const int clickerLayer = 9;
	public const int clickable = 1 << clickableLayer;
}
