/*
 * Groups the PromoFarmBarnAnimator units of one building and drives them from production job
 * events: begin, progress, finish and drop. For animals, state changes run one unit after another.
 * For plants, the state follows the pointer while the left button is held, and on release it
 * ripples outward in rings of increasing distance. Units become owned when they are collected or
 * enabled. The static inProcess flag is shared by every controller and is raised while a ripple or
 * sequence is running.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;
using UnityEngine;

public class PromoFarmBarnAnimatorsController : MonoBehaviour
{
    public static bool inProcess = false;

    public bool IsAnimal;
    public string AnimatorName;

    public PromoFarmBarnAnimator[] animators;

    public Vector3 YardSize;

    public float speed = 1f;

    private void Reset()
    {
        FindIcons();
    }

    void OnEnable()
    {
        // Enabling claims every unit and scatters animals over the yard, away from one another.
        Event();
    }

    void Event()
    {
        foreach (PromoFarmBarnAnimator t in animators)
        {
            t.Owner = this;
        }

        if (IsAnimal)
            foreach (PromoFarmBarnAnimator t in animators)
            {
                t.transform.localPosition = GetYardPosition(t);
            }
    }

    private void InProcessAll(FarmBarmAnimState nextState, bool _inProcess = true)
    {
        // Stops any ripple or sequence, then sets the flag only on units that are not already in
        // the target state.
        StopAllCoroutines();
        foreach (var t in animators)
            if (t.currentState != nextState)
                t.inProcess = _inProcess;
    }

    void ClearAll()
    {
        StopAllCoroutines();
        foreach (var t in animators)
            t.StopAnimation();
    }

    bool CheckPos(Vector3 a, Vector3 b, float distance = 1.5f)
    {
        // Ring test: for distance 1.5, a point matches at 0.5 < d ≤ 1.5; for a distance of 1 or
        // less it is a plain disc, d ≤ distance.
        float allowed = distance - 1f;
        if (allowed > 0)
        {
            float dist = Vector3.Distance(a, b);
            return dist <= distance && dist > allowed;
        }
        else
            return Vector3.Distance(a, b) <= distance;
    }

    public void StartGrowAnim(FarmBarmAnimState state, PromoFarmBarnAnimator currentAnim)
    {
        StartCoroutine(StartAnimation(state, currentAnim));
    }

    IEnumerator StartAnimation(FarmBarmAnimState state, PromoFarmBarnAnimator currentAnim)
    {
        var neighborsByDistance = Neighbors(currentAnim);
        currentAnim.TryStartAnimation(state, 1);
        // The touched unit starts first, and its neighbors follow half a second later.
        yield return new WaitForSeconds(0.5f);

        foreach (var neighb in neighborsByDistance)
        {
            bool check = false;
            foreach (var anim in neighb)
            {
                inProcess = true;
                if (anim.TryStartAnimation(state, 1))
                    check = true;
            }

            // A ring waits 0.35 seconds only if at least one unit in it changed state, so
            // unchanged or empty rings pass in one frame.
            if (check)
                yield return new WaitForSeconds(0.35f);
            else
                yield return null;
        }

        inProcess = false;
    }
    public List<List<PromoFarmBarnAnimator>> Neighbors(PromoFarmBarnAnimator currentAnim)
    {
        List<List<PromoFarmBarnAnimator>> output = new List<List<PromoFarmBarnAnimator>>();
        // Only the first and last units set how far the rings reach.
        float distanceToFirst = Vector3.Distance(currentAnim.myPosition, animators[0].myPosition);
        float distanceToLast = Vector3.Distance(currentAnim.myPosition, animators[animators.Length - 1].myPosition);

        float endAt = 1;
        float endWith = distanceToFirst > distanceToLast ? distanceToFirst : distanceToLast;
        // Rings have width 1, starting at 1; for a farthest distance of 3.2, rings end at 1
        // through 5, giving five lists, some possibly empty.
        while (endAt <= endWith + 2.5f)
        {
            List<PromoFarmBarnAnimator> local = new List<PromoFarmBarnAnimator>();
            foreach (var anim in animators)
            {
                if (anim == currentAnim)
                    continue;

                if (CheckPos(currentAnim.myPosition, anim.myPosition, endAt))
                    local.Add(anim);
            }

            endAt += 1;
            output.Add(local);
        }

        return output;
    }

    IEnumerator StartAnimation(FarmBarmAnimState state)
    {
        foreach (var anims in animators)
        {
            inProcess = true;
            // Units already in the state cost one frame; the others get half a second each.
            if (!anims.TryStartAnimation(state, 1))
            {
                yield return null;
                continue;
            }

            yield return new WaitForSeconds(0.5f);
        }

        inProcess = false;
    }

    public void OnDropUpdate(ComponentJobQueueData arg1, EntityDrop arg2)
    {
        // Clears the busy flag on units not yet harvesting before the harvest starts.
        InProcessAll(FarmBarmAnimState.harvest, false);
        FarmBarmAnimState state = FarmBarmAnimState.harvest;

        if (IsAnimal)
        {
            StopAllCoroutines();
            StartCoroutine(StartAnimation(state));
        }

        if (!IsAnimal)
            CheckStartAnim(state);
    }

    public void OnProduceFinish(ComponentJobQueueData arg1, EntityJob arg2)
    {
        StopAllCoroutines();
        FarmBarmAnimState state = FarmBarmAnimState.ready;

        foreach (var anim in animators)
            anim.StartAnimation(state);
    }

    void OnProduceUpdate(ComponentJobQueueData jobData, EntityJob arg2)
    {
        // Maps remaining job time to a growth stage: with a recipe Time of 30 and 19 remaining
        // after subtracting 1, 3·19/30 is 1.9, which truncates to 1, giving stage 2; at 0
        // remaining the stage is 3.
        int currentState = 3 - (int) (3f * (jobData.GetCurrentJob().endingTime - Clocks.time - 1) / jobData.Settings.RecipeList[0].Time);
        foreach (var item in animators)
        {
            item.TryStartAnimation(currentState);
        }
    }

    void CheckStartAnim(FarmBarmAnimState state = FarmBarmAnimState.grow)
    {
        StopCoroutine(CheckAnimation(state));
        StartCoroutine(CheckAnimation(state));
    }

    /// <summary>
    /// Uses CheckPos with 0.5, which is a disc of radius 0.5 around the pointer's navigation
    /// position.
    /// </summary>
    IEnumerator CheckAnimation(FarmBarmAnimState state)
    {
        while (Input.GetMouseButton(0))
        {
            Vector3 currentPos = GameCamera.instance.ScreenPointToNavCoord(Input.mousePosition);

            foreach (var item in animators)
            {
                if (CheckPos(item.myPosition, currentPos, 0.5f))
                {
                    item.MouseEnter(state == FarmBarmAnimState.grow);
                }
            }

            yield return null;
        }

        // After release, the ripple starts from the last unit, so the array must not be empty.
        int start = animators.Length - 1;
        StartGrowAnim(state, animators[start]);
        StopCoroutine(CheckAnimation(state));
    }

    private void OnProduceBegin(ComponentJobQueueData arg1, EntityJob arg2)
    {
        InProcessAll(FarmBarmAnimState.grow, false);
        // Ends the old cycle and returns plants to idle before growth starts.
        ClearAll();
        FarmBarmAnimState state = FarmBarmAnimState.grow;
        if (IsAnimal)
        {
            StopAllCoroutines();
            StartCoroutine(StartAnimation(state));
        }

        if (!IsAnimal)
            CheckStartAnim(state);
    }

    public void FindIcons()
    {
        // Called from Reset, so adding the component in the editor collects the child units and
        // sets their Owner.
        animators = GetComponentsInChildren<PromoFarmBarnAnimator>();
        foreach (var anim in animators)
        {
            anim.Owner = this;
        }
    }

    public UnitPath GetPath()
    {
        var path = GetComponentInChildren<UnitPathMono>();
        return path != null ? path.Path : null;
    }

    public Vector3 GetYardPosition(PromoFarmBarnAnimator _except = null)
    {
        var path = GetPath();
        // Without a path, a random spot inside YardSize is used.
        if (path == null)
            return YardSize.RandomXZ(-.4f, .4f);

        var tries = 0;
        var point = Vector3.zero;
        while (tries++ < 5)
        {
            var currentPoint = path.GetRandom().Point;
            point = currentPoint.GetRandomPoint(true, true, transform);
            var collided = false;
            foreach (var _anim in animators)
            {
                if (_except == _anim) continue;
                var dst = _anim.transform.localPosition - point;
                // A squared distance of 0.8 means roughly 0.89 units of spacing; after five tries
                // the last candidate is returned even if it is too close.
                if (dst.sqrMagnitude < 0.8f)
                {
                    collided = true;
                    break;
                }
            }
            if (!collided)
                break;
        }
        return point;
    }
}
