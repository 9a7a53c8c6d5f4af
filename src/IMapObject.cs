using UnityEngine;

/// <summary>
/// An object standing on the map grid (MapObject), seen by the code that does not know its class.
/// </summary>
public interface IMapObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
}
