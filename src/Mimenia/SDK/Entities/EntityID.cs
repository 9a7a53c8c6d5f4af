namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// An entity id: the high bit marks a default entity (placed on the map), the other 15 bits are the id
	/// among the defaults or among the player's own entities.
	/// </summary>
	public static class EntityID
	{
		private const ushort DefaultBit = 0x8000;

		public static bool GetDefault(ushort _id)
		{
			return (_id & DefaultBit) != 0;
		}

		public static ushort GetID(ushort _id)
		{
			return (ushort)(_id & ~DefaultBit);
		}
	}
}
