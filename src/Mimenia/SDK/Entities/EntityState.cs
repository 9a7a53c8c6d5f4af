namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// The state that elects an entity's main behaviour; saved as a byte ("st"), Normal (0) is not saved.
	/// </summary>
	public enum EntityState : byte
	{
		Normal,
		IDLE,
		PRODUCE,
		BUSY,
		BROKEN,
		RUN,
		WAIT,
		MoveToAnimal
	}
}
