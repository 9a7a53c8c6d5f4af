/*
 * Test helper that, one frame after being enabled, repeatedly adds and then removes 100, 200 and
 * 300 of the basic currency, one second apart, with the source passed as this object, none, or the
 * HUD experience slider.
 */
using System.Collections;
using Mimenia.SDK.Items;
using UnityEngine;

public class TestCreator : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(creator());
    }

    IEnumerator creator()
    {
        // Waiting one frame lets other components initialise before Player.Current and
        // ItemDatabase.instance are used.
        yield return null;
        while (true)
        {
            Mimenia.SDK.Player.Current.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 100, gameObject);
            yield return new WaitForSeconds(1);
            Mimenia.SDK.Player.Current.Items.RemoveItem(ItemDatabase.instance.basicCurrencyId, 100, gameObject);
            yield return new WaitForSeconds(1);
            Mimenia.SDK.Player.Current.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 200);
            yield return new WaitForSeconds(1);
            Mimenia.SDK.Player.Current.Items.RemoveItem(ItemDatabase.instance.basicCurrencyId, 200);
            yield return new WaitForSeconds(1);
            Mimenia.SDK.Player.Current.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 300, HUD.instance.expSlider.gameObject);
            yield return new WaitForSeconds(1);
            Mimenia.SDK.Player.Current.Items.RemoveItem(ItemDatabase.instance.basicCurrencyId, 300, HUD.instance.expSlider.gameObject);
            yield return new WaitForSeconds(1);
        }
    }
}
