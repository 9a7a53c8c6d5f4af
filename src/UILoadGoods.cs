using Mimenia.SDK.GUI;

/// <summary>
/// The window where goods are loaded; item icons dragged inside it (ItemDragger) are drawn under it.
/// </summary>
public class UILoadGoods : WindowBase
{
}
