/*
 * A single-cell road piece at its own origin, drawn with Path's settings; its editing, tagging,
 * crossing and deletion hooks do nothing, and its price is 0.
 */
using Mimenia.SDK.Road;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class PathFragment : RoadBase
{
    void Awake()
    {
        // Needs Path.Instance to exist when this object awakes.
        Init(new[] { Vector2.zero });
        var sets = Path.Instance.Settings;
        ReBuild(true, sets);
    }

    protected override void CheckCross(RoadPoint roadPoint)
    {
    }

    protected override void RefreshFlags()
    {
    }

    protected override void EditModeOn()
    {
    }

    protected override void EditModeOff()
    {
    }

    public override void SetTags(RoadPoint roadPoint)
    {
    }

    public override IEnumerator Delete()
    {
        yield break;
    }

    protected override int GetPrice()
    {
        return 0;
    }
}
