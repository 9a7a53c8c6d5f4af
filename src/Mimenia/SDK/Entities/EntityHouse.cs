namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// A dwelling: a producer that shows no idle indicator.
    /// </summary>
    public class EntityHouse : EntityProducer
    {
    }
}
