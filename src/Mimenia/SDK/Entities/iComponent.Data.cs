namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// The per-entity side of a component: it makes each entity's data, which subscribes to its updates.
    /// </summary>
    public partial interface iComponent
    {
        void Subscribe(iComponentData _data);
        void Unsubscribe(iComponentData _data);
        iComponentData MakeData(EntityBase _entity);
    }
}
