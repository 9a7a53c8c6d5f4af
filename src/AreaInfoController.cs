/*
 * Hooks that an Area calls for its requirement check, price, reward and unlock duration; each
 * receives the zone and its serialized value, which may be returned as it is or replaced.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

public abstract class AreaInfoController : MonoBehaviour
{
    public abstract bool GetAreaUnlockable(Area _area);

    public abstract List<Item> GetAreaPrice(Area _area, List<Item> _customPrice);

    public abstract List<Item> GetAreaReward(Area _area, List<Item> _customReward);

    public abstract int GetAreaUnlockTime(Area _area, int _customTime);
}
