/*
 * Applies movement settings to the TownUnit on each of the owner's targets, then completes at
 * once. Both actions reach entity targets through their view object and use UI targets directly,
 * leaving out any object without a TownUnit.
 */
using Mimenia.SDK.Tutorial;

public class TutorialActionUnitNavigation : TutorialAction
{
    public const string Name = "Misc/UnitNavigationMode";

    public bool UseNavigator = true;

    protected override void Begin()
    {
        foreach (var entityTarget in this.Owner.Targets)
        {
            // Targets whose view is not created yet are skipped, not queued, so they keep their
            // previous navigator setting.
            if (entityTarget.ViewObject == null)
                continue;
            var unit = entityTarget.ViewObject.GetComponent<TownUnit>();
            if (unit != null)
                unit.MoveAroundWithNavigator = this.UseNavigator;
        }
        foreach (var uiTarget in this.Owner.UITargets)
        {
            var unit = uiTarget.GetComponent<TownUnit>();
            if (unit != null)
                unit.MoveAroundWithNavigator = this.UseNavigator;
        }
        this.Complete();
    }
}

public class TutorialActionUnitSpeed : TutorialAction
{
    public const string Name = "Misc/UnitSetSpeed";

    public float Speed = 1.0f;

    protected override void Begin()
    {
        foreach (var entityTarget in this.Owner.Targets)
            this.Apply(entityTarget.ViewGameObject);
        foreach (var uiTarget in this.Owner.UITargets)
            this.Apply(uiTarget);
        this.Complete();
    }

    private void Apply(UnityEngine.GameObject _object)
    {
        // A missing view object or TownUnit leaves everything unchanged.
        var unit = _object != null ? _object.GetComponent<TownUnit>() : null;
        if (unit == null)
            return;

        unit.Speed = this.Speed;
    }
}
