/*
 * Makes sure the delivery vehicle is on its way and points the camera at it. If the vehicle is
 * available, the step follows it and completes at once. Otherwise it forces a delivery start and
 * completes when the delivery returns or the start callback fires.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Автоматически выбирает поставку ресурсов.
/// </summary>
public class TutorialActionStartDeliveryStation : TutorialAction
{
    public const string Name = "Misc/StartDelivery";

    private EntityDelivery delivery;

    protected override void Begin()
    {
        delivery = Player.Current.Entities.GetEntity<EntityDelivery>();
        delivery.ViewObjectCreate();
        if (delivery.Vehicle.available)
        {
            FollowCar();
            Complete();
        }
        else
        {
            delivery.OnReturn += Complete;
            delivery.ForceStart(Complete);
            // Following begins one second after the forced start, unless the step has ended.
            this.CallTimeout(FollowCar, 1f);
        }
    }

    private void FollowCar()
    {
        if (delivery == null)
            return;
        // The vehicle is added to the existing UI targets without clearing them.
        Owner.UITargets.Add(delivery.Vehicle.gameObject);
        GameCamera.UpdateRestrictions();
        GameCamera.instance.Follow(delivery.Vehicle.transform);
    }

    protected override void End()
    {
        if (delivery != null)
        {
            delivery.OnReturn -= Complete;
            delivery = null;
        }
    }
}
