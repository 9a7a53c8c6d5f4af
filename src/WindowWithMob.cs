/*
 * Shows a preview copy of a unit prefab under mobParent inside a window and plays its looping
 * animation. ShowMobsPrefab hides every cached copy, then either reactivates the copy whose name
 * matches mobPrefab or has SetMobsPrefab clone, strip and cache a new one in allMobs. The
 * animation coroutine is kept in mobAnimatorRoutine, which HideMobsPrefabs stops on each switch
 * and on close.
 */
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;

public class WindowWithMob : WindowBase
{
    [SerializeField]
    protected GameObject mobPrefab;
    [SerializeField]
    private GameObject mobParent;
    Coroutine mobAnimatorRoutine;

    private List<GameObject> allMobs = new List<GameObject>();
    
    private void StartClickerAnim(GameObject clicker)
    {
        UnitAppearance.StartAnimationLoop(clicker.GetComponent<UnitAppearance>(), this, ref mobAnimatorRoutine);
    }

    private void HideMobsPrefabs()
    {
        foreach (var mob in allMobs)
        {
            mob.SetActive(false);
        }
        this.StopCoroutine(ref mobAnimatorRoutine);
    }

    private void ShowMobsPrefab(GameObject prefab)
    {
        HideMobsPrefabs();
        foreach (var mob in allMobs)
        {
            // Matching by name works because SetMobsPrefab renames each clone to its prefab's
            // name, which drops the "(Clone)" suffix that Instantiate adds.
            if (mobPrefab.name == mob.name)
            {
                mob.SetActive(true);
                StartClickerAnim(mob);
                return;
            }
        }
        SetMobsPrefab(prefab);
    }
    private void SetMobsPrefab(GameObject prefab)
    {
        // Each listed component is switched off if present, so the copy only displays and
        // StartClickerAnim drives its animation.
        var mob = Instantiate(prefab);
        var unitAppear = mob.GetComponent<UnitAppearance>();
        if (unitAppear != null)
        {
            unitAppear.enabled = false;
        }
        var billboard = mob.GetComponent<Billboard>();
        if (billboard != null)
        {
            billboard.enabled = false;
        }
        var unit = mob.GetComponent<YardUnit>();
        if (unit != null)
        {
            unit.enabled = false;
        }
        var collider = mob.GetComponent<BoxCollider>();
        if (collider != null)
        {
            collider.enabled = false;
        }
        var clicker = mob.GetComponent<ClickerObject>();
        if (clicker != null)
        {
            clicker.enabled = false;
        }

        mob.gameObject.layer = 5;
        mob.name = prefab.name;
        mob.transform.SetParent(mobParent.transform);

        // The true argument includes inactive children, so every object in the hierarchy ends up
        // on layer 5 along with the root.
        var childTs = mob.GetComponentsInChildren<Transform>(true);

        mob.layer = 5;
        foreach (Transform t in childTs)
        {
            t.gameObject.layer = 5;
        }
        mob.SetActive(false);

        mob.transform.SetParent(mobParent.transform);
        mob.transform.localPosition = Vector3.zero;
        mob.transform.localScale = Vector3.one;
        mob.transform.rotation = new Quaternion(0, 0, 0, 0);

        mob.SetActive(true);

        allMobs.Add(mob);

        StartClickerAnim(mob);
    }

    public void ShowMob()
    {
        mobParent.SetActive(true);
        ShowMobsPrefab(mobPrefab);
    }

    public override void OnClose()
    {
        // Hides the copies before the base close logic runs.
        HideMobsPrefabs();
        base.OnClose();
    }
}
