/*
 * A button that shows Tapjoy offers after the base release handling.
 */
using UnityEngine.EventSystems;
using Mimenia.SDK.Plugins;

public class TapJoyButton : EnhancedButton
{
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        TapjoyMimenia.ShowOffers();
    }
}
