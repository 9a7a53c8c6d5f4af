/// <summary>
/// A needs window whose item cells offer to buy what is missing (the cells come from its own
/// template); the list, the OK check and OkButtonClick are UINeedItem's.
/// </summary>
public class UINeedBuyItem : UINeedItem
{
}
