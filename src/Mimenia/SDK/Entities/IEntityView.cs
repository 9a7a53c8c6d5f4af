namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// A part of an entity's view object that is set up for its entity when the view is created.
	/// </summary>
	public interface IEntityView
	{
		void Init(EntityBase _base, EntityData _data);
	}
}
