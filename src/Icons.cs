/// <summary>
/// Byte-backed set of icon identifiers, with noone as the zero value.
/// </summary>
public enum Icons:byte
{
    noone,
    ok,
    cancel,
    defaultItem,
    basket,
    hand,
    handPoint,
    arrowDown,
    arrowRight,
    wateringCan,
    foodSack,
    idleIcon,
    coinIcon,
    goodsIcon,
    citizen,
    area,
    people,
    basket_collect,
    wip
}
