/*
 * Moves every target's view to Position plus its own random jitter drawn from RandomOffset,
 * optionally relative to the first target, then completes at once.
 */
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Устанавливает позиции сущностей, указанных в качестве целей.
/// </summary>
public class TutorialActionSetPosition : TutorialAction
{
    public const string Name = "Entities/SetPosition";

    [Tooltip("Если истина - позиция будет выставлена относительно первой сущности в целях")]
    public bool FirstEntityAsRoot;

    [VectorPositioner] public Vector3 Position;

    [Tooltip("Дополнительное случайное смещение относительно итоговой точки")]
    public Vector3 RandomOffset = Vector3.zero;

    protected override void Begin()
    {
        Vector3 center;
        int i;
        // With a single target, root mode is ignored and it is placed at Position from the world
        // origin. Otherwise the root keeps its place and indexing starts at 1.
        if (FirstEntityAsRoot && Targets.Count > 1)
        {
            center = Targets[0].ViewObjectWorldPosition;
            i = 1;
        }
        else
        {
            center = Vector3.zero;
            i = 0;
        }

        for (; i < Targets.Count; i++)
            Targets[i].ViewObjectWorldPosition = center + Position + RandomOffset.RandomXYZ(-0.5f, 0.5f);

        Complete();
    }
}
