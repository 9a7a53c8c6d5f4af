/*
 * Item categories are stored as bytes and display modes as ints; in each enum the first member is
 * the zero value.
 */
namespace Mimenia.SDK.Items
{
    public enum ItemCategory : byte
    {
        None,
        Currency,
        Tool,
        Resource,
        Product,
        Unique
    }
    
    public enum DisplayType:int
    {
        Normal,
        Popup,
        DoNotShow,
        Hidden,
        Drop,
        DropNoProject,
    }
}
