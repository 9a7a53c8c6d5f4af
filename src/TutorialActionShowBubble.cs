/*
 * Shows a bubble above tutorial targets, entity targets first and then UI targets, and completes
 * at once without waiting for the bubbles to expire.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionShowBubble : TutorialAction
{
    public const string Name = "Visual/Bubble";

    [Tooltip("Иконка для показа стандартного иконного пузырька")]
    public Sprite Icon;

    [Tooltip("Время жизни пузырька")]
    public float Time = 5f;

    [Tooltip("Если не проставлена - иконки появяться над всеми указанными целями")]
    public bool FirstTargetOnly = true;

    [Header("Нестандартный пузырек. Icon игнорируются когда он указан")]
    public Bubble CustomBubble;

    protected override void Begin()
    {
        foreach (EntityBase entity in Owner.Targets)
        {
            if (entity == null || entity.ViewObject == null)
                continue;

            ApplyBubble(entity.ViewObjectTransform);
            // With FirstTargetOnly, only the first entity that has a view gets a bubble. UI
            // targets are reached only if no entity qualified.
            if (FirstTargetOnly)
            {
                Complete();
                return;
            }
        }

        foreach (GameObject @object in Owner.UITargets)
        {
            ApplyBubble(@object.transform);
            if (FirstTargetOnly)
            {
                Complete();
                return;
            }
        }

        Complete();
    }

    private void ApplyBubble(Transform target)
    {
        // The standard icon bubble receives Time directly. For a custom bubble, the group object
        // is destroyed after Time seconds instead.
        if (CustomBubble == null)
        {
            Bubbles.ShowIcon(Bubbles.GetBubbleNode(target), Icon, Time);
        }
        else
        {
            BubbleGroup group = Bubbles.ShowCustom(Bubbles.GetBubbleNode(target), Bubbles.BPrefab(CustomBubble.gameObject));
            Destroy(group.gameObject, Time);
        }
    }
}
