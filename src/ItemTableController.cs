/*
 * Shows a production queue's drops on the TableItem icons under this object and animates them.
 * Awake resolves the EntityView and its entity's ComponentJobQueueData; if either is missing, it
 * clears the icons and removes this component, and otherwise it subscribes and fills the table.
 * Each OnDropUpdate refills the icons through UpdateIcons. When UseGrowthAnimation is on, produce
 * events show the current job with a GrowthFrames sprite picked from its timer. After each refill,
 * AnimStart runs at most one coroutine: while drops remain, it keeps picking the next occupied
 * icon, shakes, jumps or pulses it, and then restores the icon's saved transform.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Candlelight;
using Mimenia.SDK.Entities;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class ItemTableController : MonoBehaviour {
    [NonSerialized][HideInInspector]
    public EntityView View;

    [NonSerialized][HideInInspector]
    public ComponentJobQueueData Data;

    /// <summary>
    /// Keeps OnEnable and OnDisable from adding or removing the handlers twice.
    /// </summary>
    bool isSubscribed = false;

    [SerializeField]
    TableItem[] icons;

    [SerializeField] [PropertyBackingField ("IsClickable")]
    bool isClickable;
    public bool IsClickable {
        get { return isClickable; }
        // The setter pushes the value to every icon; FindIcons reassigns the stored value so newly
        // found icons receive it too.
        set {
            isClickable = value;

            foreach (TableItem icon in icons) {
                icon.IsClickable = value;
            }
        }
    }

    [SerializeField] [PropertyBackingField ("DisableAutoScale")]
    bool disableAutoScale;
    public bool DisableAutoScale {
        get { return disableAutoScale; }
        set {
            disableAutoScale = value;

            foreach (TableItem icon in icons) {
                icon.AutoScale = !value;
            }
        }
    }

    public Sprite[] GrowthFrames = new Sprite[0];

    void Awake() {
        if (icons.Length == 0) {
            Debug.LogError ("No icons listed. You probably do not have any ItemTable objects inside or forgot to apply the prefab.");
            // Object.Destroy(this) removes only this component, not the GameObject.
            Object.Destroy (this);
            return;
        }

        View = GetComponent<EntityView>();

        if (View == null) {
            Destroy();
            return;
        }

        Data = View.Entity.GetData<ComponentJobQueueData>();

        if (Data == null) {
            Debug.LogError("Item Table Error! Entity does not have ComponentJobQueueData");
            Destroy();
            return;
        }

        // Data is only set in Awake, so the subscription is made here explicitly. The OnEnable
        // call that Unity makes after Awake then returns early through isSubscribed.
        OnEnable();

        if (UseGrowthAnimation && Data.GetCurrentJob() != null) {
            BeginGrowth(Data, Data.GetCurrentJob());
        }

        UpdateTable (Data);
    }

    /// <summary>
    /// Clears every icon's sprite before removing the component, so no stale drops stay visible.
    /// </summary>
    void Destroy() {
        for (int i = icons.Length - 1; i >= 0; --i) {
            icons[i].Set((Sprite)null, true);
        }

        Object.Destroy (this);
    }

    public void FindIcons() {
        // Collects the TableItem components on this object and its children, sets their Owner, and
        // reapplies both flags to them.
        icons = GetComponentsInChildren<TableItem>();

        foreach (TableItem icon in icons) {
            icon.Owner = this;
        }

        IsClickable = isClickable;

        DisableAutoScale = disableAutoScale;
    }

    void OnEnable() {
        if (Data == null || isSubscribed)
            return;

        isSubscribed = true;

        Data.OnDropUpdate += UpdateTable;

        if (UseGrowthAnimation) {
            Data.OnProduceBegin += BeginGrowth;
            Data.OnProduceUpdate += UpdateGrowth;
            Data.OnProduceFinish += EndGrowth;
        }
    }

    void OnDisable() {
        if (Data == null || !isSubscribed)
            return;

        isSubscribed = false;

        Data.OnDropUpdate -= UpdateTable;

        // Mirrors OnEnable, using the same UseGrowthAnimation flag to decide which handlers to
        // remove.
        if (UseGrowthAnimation) {
            Data.OnProduceBegin -= BeginGrowth;
            Data.OnProduceUpdate -= UpdateGrowth;
            Data.OnProduceFinish -= EndGrowth;
        }
    }

    void UpdateTable(ComponentJobQueueData _data) {
        // GetDrop's result is copied into a new list, because UpdateIcons indexes into it by
        // position.
        UpdateIcons(new System.Collections.Generic.List<EntityDrop>(_data.GetDrop()), ApplyDrop);

        AnimStart();
    }

    void ApplyDrop(TableItem _tableItem, EntityDrop _entityDrop) {
        // When CustomProductionSprite is set, it is passed to every drop icon.
        if (CustomProductionSprite == null)
            _tableItem.Set(_entityDrop);
        else
            _tableItem.Set(_entityDrop, CustomProductionSprite);
    }

    void ApplyJob(TableItem _tableItem, EntityJob _entityJob) {
        _tableItem.Set(_entityJob.AsItem.icon);
    }

    void BeginGrowth(ComponentJobQueueData _data, EntityJob _entityJob) {
        // The job is wrapped in a one-element list, so it fills free icons just as a single drop
        // would.
        UpdateIcons(new System.Collections.Generic.List<EntityJob>() { _entityJob }, ApplyJob);

        UpdateGrowth(_data, _entityJob);
    }

    void EndGrowth(ComponentJobQueueData _data, EntityJob _entityJob) {
        for (int i = icons.Length - 1; i >= 0; --i) {
            // Only icons that show this job are reset; icons showing drops are left alone.
            if (icons[i].Drop == _entityJob)
                icons[i].Reset();
        }
    }

    void UpdateGrowth(ComponentJobQueueData _data, EntityJob _job) {
        if (icons.Length == 0)
            return;

        // With N frames, frame = N - floor(N*(Timer-1)/Length) - 1. For example, with N=4 and
        // Length=10, Timer 10 gives 4-3-1=0 and Timer 1 gives 4-0-1=3. As Timer falls from Length
        // to 1, the index therefore rises from 0 to N-1.
        int frame = GrowthFrames.Length - Mathf.FloorToInt(GrowthFrames.Length * ((float)(_job.Timer - 1) / _job.Length)) - 1;

        for (int i = icons.Length - 1; i >= 0; --i) {
            if (icons[i].Drop == _job)
                icons[i].Set(GrowthFrames[frame]);
        }
    }

    /// <summary>
    /// Holds how much of one drop is still left to place on icons during a single UpdateIcons call.
    /// </summary>
    class TableElement {
        public EntityProduction Item;
        public int Count;

        public TableElement(EntityProduction _element) {
            Item = _element;
            Count = _element.Count;
        }
    }

    /// <summary>
    /// Works in two passes. The first pass keeps icons that already show an item with a remaining
    /// count, subtracts what they show, and resets the others. The second pass fills the empty
    /// icons in list order from the counts that are left.
    /// </summary>
    void UpdateIcons<T>(System.Collections.Generic.List<T> drops, Action<TableItem, T> _applyIcon) where T : EntityProduction
    {
        var elements = new System.Collections.Generic.Dictionary<EntityProduction, TableElement>();

        foreach (var it in drops)
            elements.Add(it, new TableElement(it));

        foreach (TableItem icon in icons) {
            var iconDrop = icon.Drop;

            if (iconDrop != null) {
                var iconElement = elements.ContainsKey(iconDrop) ? elements[iconDrop] : new TableElement (iconDrop);

                if (iconElement.Count <= 0) {
                    icon.Reset();
                } else {
                    // A kept icon takes 1 unit with SplitDrop and the whole Count without it. For
                    // example, a drop with Count 3, SplitDrop on, and one icon already showing it
                    // leaves 2 units, which then fill two more empty icons.
                    iconElement.Count -= SplitDrop ? 1 : iconDrop.Count;
                }
            } else {
                icon.Reset();
            }
        }

        // With no drops, every icon has already been reset by the first pass.
        if (drops.Count == 0)
            return;

        int index = 0;

        TableElement element = null;

        foreach (TableItem icon in icons) {
            if (icon.Drop != null)
                continue;

            if (element == null) {
                // Moves on to the next drop that still has units left; index persists, so each
                // drop is visited once.
                while (index < drops.Count) {
                    element = elements[drops[index++]];

                    if (element.Count <= 0)
                        element = null;
                    else
                        break;
               }
            }

            // Once all drops are used up, any remaining empty icons stay empty.
            if (element == null)
                return;

            _applyIcon(icon, (T)element.Item);

            // Recording the drop on the icon is what lets the next refill keep this icon in its
            // first pass.
            icon.Drop = element.Item;

            element.Count -= SplitDrop ? 1 : element.Item.Count;

            if (element.Count <= 0)
                element = null;
        }
    }

    /// <summary>
    /// On, each unit of a drop gets its own icon; off, one icon stands for the whole drop.
    /// </summary>
    public bool SplitDrop;
    public bool UseGrowthAnimation;

    public Sprite CustomProductionSprite;

    public enum AnimationType { None, Shaking, Jumping, Pulsing }

    public AnimationType Animation;

    /// <summary>
    /// Non-null while an animation coroutine runs, which stops AnimStart from starting a second
    /// one.
    /// </summary>
    Coroutine AnimRoutine;

    /// <summary>
    /// Also restores the animated icon's saved position and scale, so a stopped animation does not
    /// leave the icon displaced.
    /// </summary>
    void AnimStop() {
        if (AnimRoutine != null) {
            StopCoroutine(AnimRoutine);

            AnimRoutine = null;

            if (trans != null) {
                trans.localPosition = position;
                trans.localScale = scale;
            }
        }
    }

    void AnimStart() {
        if (Animation == AnimationType.None || AnimRoutine != null)
            return;

        // Nothing is animated while the queue has no drops; the next refill tries again.
        if (!Data.GotDrop())
            return;

        trans = null;

        DropIndex = 0;

        IEnumerator en = null;

        switch (Animation) {
            case AnimationType.Pulsing:
                en = AnimPulse();
                break;
            case AnimationType.Shaking:
                en = AnimShake();
                break;
            case AnimationType.Jumping:
                en = AnimJump();
                break;
        }

        if(en != null)
            AnimRoutine = StartCoroutine(en);
    }

    /// <summary>
    /// DropIndex rotates through the icons. trans, scale and position hold the icon being animated
    /// and its pose before the animation, which ResetDrop restores.
    /// </summary>
    int DropIndex;
    Transform trans;

    Vector3 scale;
    Vector3 position;

    /// <summary>
    /// Searches round-robin, starting after DropIndex. With 4 icons and DropIndex 0, it checks
    /// icons 1, 2, 3 and then 0, so AnimStart's reset makes icon 1 the first candidate.
    /// </summary>
    bool GetDrop() {
        if (!Data.GotDrop()) {
            trans = null;
            return false;
        }

        for (int iter = 0; iter < icons.Length; ++iter) {
            DropIndex = (++DropIndex) % icons.Length;

            if (icons[DropIndex].Drop != null) {
                trans = icons[DropIndex].transform;
                scale = trans.localScale;
                position = trans.localPosition;
                return true;
            }
        }

        trans = null;

        return false;
    }

    void ResetDrop() {
        if (trans != null) {
            trans.localPosition = position;
            trans.localScale = scale;
        }
    }

    IEnumerator AnimJump() {
        Vector3[] pos = {
            Vector3.zero,
            Vector3.zero,
            Vector3.up * 0.1f,
            Vector3.up * 0.12f,
            Vector3.up * 0.09f,
            Vector3.zero,
            Vector3.zero,
        };

        Vector3[] scl = {
            Vector3.one,
            new Vector3(1.05f, 0.95f, 1f),
            new Vector3(0.95f, 1.05f, 1f),
            new Vector3(0.99f, 1.01f, 1f),
            Vector3.one,
            new Vector3(0.99f, 1.01f, 1f),
            new Vector3(0.95f, 1.05f, 1f),
            new Vector3(0.93f, 1.1f, 1f),
            new Vector3(1.08f, 0.92f, 1f),
            Vector3.one
        };

        while (Data.GotDrop()) {
            // Waits 1.5 to 3 seconds at random between animations of successive icons.
            yield return new WaitForSeconds (UnityEngine.Random.Range (1.5f, 3.0f));

            if (!GetDrop())
                break;

            float progress = 0.0f;

            while(progress < 1.0f) {
                // Stops the current animation if the icon's transform is gone or GetDrop has
                // cleared it.
                if (trans == null)
                    break;

                trans.localPosition = position + Extensions.Lerp(pos, progress);
                trans.localScale = Vector3.Scale(Extensions.Lerp(scl, progress), scale);

                // Progress advances by 1.1 per second, so one jump takes about 0.91 seconds.
                progress += Time.deltaTime * 1.1f;

                yield return null;
            }

            // Restores the saved pose after each animation, so keyframe offsets do not build up.
            ResetDrop();
        }

        // Clearing AnimRoutine lets a later drop update start a new animation.
        AnimStop();
    }

    IEnumerator AnimShake() {
        Vector3[] randomPositions = new Vector3[5];

        // The five offsets are drawn once when the coroutine starts, so every shake in this run
        // follows the same pattern.
        for (int iter = randomPositions.Length - 1; iter >=0; --iter)
            randomPositions[iter] = Extensions.RandomXY(Vector2.one, -0.01f, 0.01f);

        while (Data.GotDrop()) {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3.0f));

            if (!GetDrop())
                break;

            float progress = 0.0f;

            while(progress < 1.0f) {
                if (trans == null)
                    break;

                // sin(PI*progress) rises from 0 to 1 at the midpoint and falls back to 0, so the
                // icon starts and ends at rest; one shake lasts about 1 second.
                trans.localPosition = position + Extensions.Lerp(randomPositions, progress) * Mathf.Sin(Mathf.PI * progress);

                progress += Time.deltaTime;

                yield return null;
            }

            ResetDrop();
        }

        AnimStop();
    }

    IEnumerator AnimPulse() {
        while (Data.GotDrop()) {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3.0f));

            if (!GetDrop())
                break;

            float progress = 0.0f;

            while(progress < 1.0f) {
                if (trans == null)
                    break;

                // The scale peaks at 1.1 times the saved scale at progress 0.5 and returns to the
                // original at 1.
                trans.localScale = scale * (1.0f + 0.1f * Mathf.Sin(Mathf.PI * progress));

                progress += Time.deltaTime;

                yield return null;
            }

            ResetDrop();
        }

        AnimStop();
    }
}
