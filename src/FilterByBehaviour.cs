/*
 * By-type filter whose choices are classes derived from EntityBase.
 */
using Mimenia.SDK.Entities;

public class FilterByBehaviour : FilterClass<EntityBase>
{
}
