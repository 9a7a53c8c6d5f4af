using Mimenia.SDK.Entities;

/// <summary>
/// A window that works on entities of the map (the speed-up button asks the open windows which ones).
/// </summary>
public interface ITargetedWindow
{
	EntityBase[] GetTargets();
}
