/*
 * Path modifier that shifts each point of a finished vector path to the right of travel. The shift
 * shrinks where the path turns toward that side and widens where it turns away, and a small fixed
 * shift is added per travel axis.
 */
using System.Collections.Generic;
using Mimenia.SDK.Road;
using UnityEngine;

namespace Pathfinding
{
  [System.Serializable]
  public class RoadPathModifier : MonoModifier
  {
    public Vector3 AbsoluteOffsetX = new Vector3(0, 0.2f, 0);
    public Vector3 AbsoluteOffsetZ = new Vector3(0.2f, 0, 0);

    public float Offset = 0.5f;

    public override ModifierData input { get { return ModifierData.All; } }

    public override ModifierData output
    {
      get
      {
        return ModifierData.VectorPath | ModifierData.StrictVectorPath;
      }
    }



    public override void Apply(Path p, ModifierData source)
    {
      if (p.vectorPath == null)
      {
        Debug.LogWarning("Can't process NULL path (has another modifier logged an error?)");
        return;
      }

      List<Vector3> offsetPath = OffsetPath(p.vectorPath);

      // The path takes the new list, so the old one goes back to the pool.
      if (offsetPath != p.vectorPath)
      {
        Pathfinding.Util.ListPool<Vector3>.Release(p.vectorPath);
        p.vectorPath = offsetPath;
      }
    }

    /// <summary>
    /// Returns a pooled list one longer than the input: the unchanged start, then every input point
    /// offset. The input needs at least two points, because index 0 reads path[1]. aheadDir blends
    /// a two-step look-ahead (0.3) with the centered direction (0.7).
    /// </summary>
    public List<Vector3> OffsetPath(List<Vector3> path)
    {
      List<Vector3> result = Pathfinding.Util.ListPool<Vector3>.Claim();

      result.Add(path[0]);

      for (int i = 0; i < path.Count; i++)
      {
        Vector3 dir;

        if (i == 0)
        {
          dir = path[i + 1] - path[i];
        }
        else
        {
          dir = path[i] - path[i - 1];
        }

        Vector3 aheadDir;

        if (i == 0)
        {
          aheadDir= path.GetClamped(i + 1) - path.GetClamped(i);
        }
        else
        {
          aheadDir = (path.GetClamped(i + 2) - path.GetClamped(i)) * 0.3f
                     + ((path.GetClamped(i + 1) - path.GetClamped(i - 1)) * 0.7f);
        }
        dir.Normalize();
        aheadDir.Normalize();
        Vector3 normalFromDirection = new Vector3(dir.z, 0, -dir.x);
        // With d the dot of the right-hand normal and aheadDir, factor is 1 - 3d for d > 0 and 1 -
        // 2d for d < 0. So d = 0.2 gives 0.4 and d = -0.2 gives 1.4.
        float factor = 1 - Mathf.Max(Vector3.Dot(normalFromDirection, aheadDir),0)*3
                         - Mathf.Min(Vector3.Dot(normalFromDirection, aheadDir),0)*2;
        dir =
          (new Vector3(aheadDir.z,0,-aheadDir.x) // normal
          * Offset
          * factor)
        + AbsoluteOffsetX*Mathf.Abs(Vector3.Dot(dir, Vector3.right))
        + AbsoluteOffsetZ*Mathf.Abs(Vector3.Dot(dir, Vector3.forward));

        result.Add(path[i] + dir);
      }

      return result;
    }
  }
}
