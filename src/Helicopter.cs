using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// This is the only helicopter instance. Loaded and OnLoaded let other code wait until Awake has
/// run.
/// </summary>
public class Helicopter : Vehicle
{
    /// <summary>
    /// The helicopter instance
    /// </summary>
    public static Helicopter instance;

    /// <summary>
    /// Event which invokes when Helicopter is ready
    /// </summary>
    public static Action OnLoaded;
    /// <summary>
    /// Sets whether the singleton has been initialized or not
    /// </summary>
    public static bool Loaded { get; private set; }

    /// <summary>
    /// Propellers / rotors to be rotated
    /// </summary>
    [Header("Propeller")]
    [SerializeField]
    private PropellerInfo[] propellers;
    /// <summary>
    /// Propeller particles
    /// </summary>
    [SerializeField]
    private ParticleSystem[] propellersParticles;

    /// <summary>
    /// Speed of the propeller
    /// </summary>
    private FloatLinearTweener propellerSpeedTweener;

    /// <summary>
    /// Speed of the helicopter when starting its path
    /// </summary>
    public float defaultSpeed = 5f;

    /// <summary>
    /// Speed up speed of the helicopter
    /// </summary>
    public float speedUpSpeed = 10f;

    protected override void Awake()
    {
        //Init own instance
        base.Awake();
        instance = this;

        //Set loaded and fire event
        Loaded = true;
        // Subscribers added after this point never receive the call, so they should check Loaded
        // first.
        if (OnLoaded != null) OnLoaded.Execute();
    }

    /// <summary>
    /// Forcefully moves the helicopter to station
    /// </summary>
    private void ForceMoveOnStation()
    {
        // This snaps to the last path node and runs the arrival logic as if the path had finished.
        transform.position = path[path.count - 1];
        PathDone();
    }

    /// <summary>
    /// Called when the path is finished
    /// </summary>
    protected override void PathDone()
    {
        //Return speed to default
        speed = defaultSpeed;

        //Disable tilt vehicle
        ToggleTilt(false);

        //Toggle propeller
        TogglePropeller(false);
        //Toggle wiggling
        ToggleWiggle(false);

        //Check if we are at the platform
        available = Vector3.Distance(path.nodes[path.nodes.Length - 1].transform.position,
                                                transform.position) < 0.5f;

        //Repeat the Path
        if (!available) Set(path.nodes);
        else
        {
            // This is reached only within 0.5 units of the last node. Any farther and the path is
            // set again, so the helicopter keeps looping until it docks.
            OnReturn();
            // The collider is enabled again only once the helicopter is docked.
            collider.enabled = true;
        }
    }

    protected override void PathBegin()
    {
        base.PathBegin();

        //Default tilt
        ToggleTilt(false);

        //Toggle propeller
        TogglePropeller(true);
        //Toggle wiggling
        ToggleWiggle(false);
    }

    protected override void OnMove(Transform _trans, Vector3 _positionPrevious, Vector3 _positionCurrent,
        Quaternion _nodeRotation)
    {
        //Set rotation facing target
        _trans.LookAt(_positionCurrent + (_positionCurrent - _positionPrevious));
        // Pitch and roll are zeroed, so the body stays level and only turns to face its direction
        // of travel, one step ahead of the current position.
        Vector3 _euler = _trans.rotation.eulerAngles;
        _euler.z = 0f;
        _euler.x = 0f;
        _trans.localEulerAngles = _euler;
    }

    /// <summary>
    /// Tap event to open the quests window
    /// </summary>
    private void OnTap()
    {
        if (!available) return;

        Mimenia.SDK.GUI.GUIManager.Instance.OpenWindow<UICarQuests>();
    }

    /// <summary>
    /// Allows to load up the helicopter speed and move it on its path
    /// </summary>
    /// <param name="onReturn">Action called after returning home</param>
    public void SpeedUp(EventHandler onReturn = null)
    {
        //Change speed
        speed = speedUpSpeed;

        //Move to starting point
        gameObject.transform.position = path.nodes[0].position;
        available = false;
        Summon(onReturn, 0);
        // This is assigned after Summon, so -1 is the value left in place.
        ReturnTime = -1L;
    }

    /// <summary>
    /// Set up the float tweener 
    /// </summary>
    private void SetupTweener()
    {
        // An existing tweener is reused, so repeated setup does not stack components.
        if (propellerSpeedTweener == null) propellerSpeedTweener = gameObject.AddComponent<FloatLinearTweener>();
        propellerSpeedTweener.Set(0,
            0,
            1,
            .1f,
            .1f,
            null,
            delegate(bool direction)
            {
                //Check if direction is FALSE (MINUS)
                if (!direction)
                {
                    //Kill coroutine
                    StopCoroutine("PropellerRoutine");
                }
            });
    }

    protected override IEnumerator StartPathPrepareRoutine()
    {
        while (propellerSpeedTweener.value < 0.6f)
        {
            //Wait for propeller to reach at least 60% of its speed - before starting!
            yield return null;
        }
    }

    /// <summary>
    /// Activate propeller
    /// </summary>
    /// <param name="active"></param>
    private void TogglePropeller(bool active)
    {
        if (propellerSpeedTweener == null) SetupTweener();

        if (active)
        {
            foreach (ParticleSystem particles in propellersParticles)
            {
                particles.Play();
            }

            //Start coroutine
            StopCoroutine("PropellerRoutine");
            // Stopping first keeps a single rotation routine running.
            StartCoroutine("PropellerRoutine");

            //Tween speed
            propellerSpeedTweener.PlayForward();
        }
        else
        {
            foreach (ParticleSystem particles in propellersParticles)
            {
                particles.Stop();
            }

            //Tween speed
            propellerSpeedTweener.PlayReverse();
        }
    }

    /// <summary>
    /// Routine containing propellers rotation logic
    /// </summary>
    private IEnumerator PropellerRoutine()
    {
        //Infinite
        for (;;)
        {
            //Loop through propellers
            for (int i = propellers.Length - 1; i >= 0; i--)
            {
                //Propeller info
                PropellerInfo _info = propellers[i];

                //Rotate
                _info.Target.Rotate(_info.RotationMultiplier *
                    Time.deltaTime *
                    Easing.easeInOutQuad(0, 1, propellerSpeedTweener.value));
            }
            yield return null;
        }
    }

    /// <summary>
    /// Info about the single propeller / rotor
    /// </summary>
    [Serializable]
    private class PropellerInfo
    {
        /// <summary>
        /// Target to be rotated
        /// </summary>
        public Transform Target;
        /// <summary>
        /// Rotation multiplier for the propeller
        /// </summary>
        public Vector3 RotationMultiplier;
    }
}
