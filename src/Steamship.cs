/*
 * Moves a ship along Bezier paths with iTween, gated by the quest state that says whether the ship
 * is repaired. A locked ship runs pathLocked. SendShip sends an available ship along path2, and
 * SummonShip brings an away ship back along path or pathSpeedUp. Arrival is detected in PathDone
 * by matching the last node of path. Only then does the ship become available and run its return
 * callback.
 */
using System;
using Mimenia.SDK;
using UnityEngine;

public class Steamship : Vehicle
{
    public const string locale_key = "steamship";
    public static Steamship instance;

    public Animator myAnimator;

    [SerializeField]
    private BezierPath path2;

    [SerializeField]
    private BezierPath pathSpeedUp;

    [SerializeField]
    private BezierPath pathLocked;

    [SerializeField]
    private GameObject smokeAnim;

    [SerializeField]
    [Tooltip("Обычная скорость")]
    private float defaultSpeed = 1f;
    [SerializeField]
    [Tooltip("Скорость при возвращении за кристаллы")]
    private float speedUpSpeed = 0.5f;

    public override bool unlocked => Player.Current.Quests.ShipIsRepaired;

    private long cooldown => Player.Current.Quests.currentShipTimer;

    private void OnLoad(Player player, bool first)
    {
        ToggleWiggle(false);
        // A repaired ship with a running timer is placed at the end of path, and the stored return
        // handler is reattached.
        if (unlocked && cooldown > 0)
        {
            transform.position = path[path.count - 1];
            SetReturnOnce(Player.Current.Quests.ShipReturn);
        }
        else
        {
            if (!unlocked)
            {
                transform.position = pathLocked[0];
                Set(pathLocked.nodes);
                return;
            }
            transform.position = path[0];
        }
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        // A wharf load also runs the arrival check.
        Wharf.OnWharfLoad += PathDone;
    }

    protected override void Start()
    {
        Player.OnLoaded += OnLoad;
    }

    /// <summary>
    /// A ship that is gone (its scene unloaded) answers no more loads.
    /// </summary>
    private void OnDestroy()
    {
        Player.OnLoaded -= OnLoad;
        Wharf.OnWharfLoad -= PathDone;
    }

    public void SendShip(EventHandler onReturn = null)
    {
        // Sending needs a ship that is both repaired and available.
        if (!available || !unlocked) return;
        SetReturnOnce(onReturn);
        speed = defaultSpeed;
        Set(path2.nodes);
    }

    public void SummonShip(EventHandler onReturn = null, bool speedUp = false)
    {
        // Summoning works only on a ship that is away.
        if (available || !unlocked) return;
        SetReturnOnce(onReturn);
        iTween.Stop(gameObject);

        smokeAnim.SetActive(false);

        transform.position = speedUp ? pathSpeedUp[0] : path[0];
        speed = speedUp ? speedUpSpeed : defaultSpeed;
        Set(speedUp ? pathSpeedUp.nodes : path.nodes);
    }

    protected override void Set(Transform[] currentPath)
    {
        // Stops any running tween so two moves never fight over the transform.
        iTween.Stop(gameObject);

        PathBegin();
        float distance = 0;
        // The travel time is the loop's summed distance divided by speed, e.g. 10 units at speed
        // 0.5 takes 20 seconds.
        for (int i = 1; i < currentPath.Length - 1; i++)
            distance += Vector3.Distance(currentPath[i].position, currentPath[i - 1].position);
        iTween.MoveTo(gameObject, iTween.Hash("path", currentPath, "time", distance / speed, "looktime", 0.5f, "easetype", "easeInOutSine", "oncomplete", "PathDone"));
    }

    protected override void PathDone()
    {
        myAnimator.CrossFade("Off", 0);
        // After path2 the ship doesn't end on the last node of path, so it stays unavailable until
        // summoned.
        available = path.nodes[path.nodes.Length - 1].transform.position == transform.position;
        if (available)
        {
            OnReturn();
            collider.enabled = true;
        }
    }

    protected override void PathBegin()
    {
        myAnimator.CrossFade("On", 0);
        base.PathBegin();
    }
}
