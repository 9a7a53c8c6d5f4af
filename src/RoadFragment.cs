/*
 * One-cell road at the origin, built on Awake with the main road's sprite settings. Its editing
 * hooks do nothing and its price is zero, and ExecuteInEditMode makes Awake run in the editor too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Road;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class RoadFragment : RoadBase
{
  void Awake()
  {
    Init(new Vector2[] {Vector2.zero});
    RoadPointSettings[] settings = TheRoad.Instance.Settings;
    ReBuild(true, settings);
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
