namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// A farm: crafts its crops (or, with IsAnimal, raises its animals) like any crafter; a crop waiting as a drop is
    /// still the farm's work.
    /// </summary>
    public class EntityFarm : EntityProducer
    {
        public bool IsAnimal;
    }
}
