/*
 * A window with no setup beyond the base class's Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITouristInShopInterface : Mimenia.SDK.GUI.WindowBase
{
    protected override void Awake()
    {
        base.Awake();
    }
}
