/// <summary>
/// The engine's layers by index, as the project names them (UI is Unity's built-in UI layer).
/// </summary>
public enum LayerIndex
{
	UI = 5
}
