/*
 * An entity view that loads the skeleton asset stored under "skel" in the entity data, then resets
 * the animation so it is applied.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;

public class SkeletonHandle : MonoBehaviour, IEntityView
{
    public SkeletonAnimation Skeleton;

    private void Reset()
    {
        Skeleton = GetComponent<SkeletonAnimation>();
    }

    public void Init(EntityBase _base, EntityData _data)
    {
        Skeleton.skeletonDataAsset = _FilterValuesHelper.GetValue<SkeletonDataAsset>(_data, "skel");
        Skeleton.Reset();
    }
}
