/// <summary>
/// The shared materials that Materials holds, by their index in its list.
/// </summary>
public enum MaterialType : byte
{
	Default
}
