using UnityEngine;

/// <summary>
/// The trail and propellers run while moving, and the wiggle runs only while parked.
/// </summary>
public class Airplane : Vehicle
{
    /// <summary>
    /// Airplane instance
    /// </summary>
    public static Airplane instance;

    /// <summary>
    /// Trail Particle Component
    /// </summary>
    [SerializeField]
    protected GameObject trail;

    /// <summary>
    /// Propeller target trasforms
    /// </summary>
    [Header("Propeller")]
    [SerializeField]
    private Transform[] propellers;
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
    /// Max propeller speed - In radians per second per seconds
    /// </summary>
    public float propellerSpeed = 900;

    protected override void Awake()
    {
        //Call base Awake
        base.Awake();

        //Set instance
        instance = this;
    }

    /// <summary>
    /// Only forwards to the base class.
    /// </summary>
    protected override void OnDisable()
    {
        //Call base Disable
        base.OnDisable();
    }

    protected override void PathBegin()
    {
        base.PathBegin();

        //Toggle tilt
        ToggleTilt(true);
        //Activate trail
        trail.SetActive(true);
        //Toggle propeller
        TogglePropeller(true);
        //Toggle wiggling
        ToggleWiggle(false);
    }

    protected override void PathDone()
    {
        //Toggle tilt
        ToggleTilt(false);
        //Deactivate trail
        trail.SetActive(false);
        //Toggle propeller
        TogglePropeller(false);
        //Toggle wiggling
        ToggleWiggle(true);

        //Call base the event
        base.PathDone();
    }

    /// <summary>
    /// Tap event on the airplane
    /// </summary>
    private void OnTap()
    {
        if (!available) return;
    }

    /// <summary>
    /// Set up the float tweener 
    /// </summary>
    private void SetupTweener()
    {
        // Each call adds a new component. TogglePropeller calls this only while the field is null.
        propellerSpeedTweener = gameObject.AddComponent<FloatLinearTweener>();
        propellerSpeedTweener.Set(0,
            0,
            1,
            1,
            1,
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

    /// <summary>
    /// Activate propeller
    /// </summary>
    /// <param name="active"></param>
    private void TogglePropeller(bool active)
    {
        if (propellerSpeedTweener == null) SetupTweener();

        if (active)
        {
            //Play
            propellersParticles[0].Play();
            // Exactly the first two particle systems are used. Fewer than two throws, and any
            // extras are ignored.
            propellersParticles[1].Play();
            //Start coroutine
            StopCoroutine("PropellerRoutine");
            // Stopping first keeps a single rotation routine running.
            StartCoroutine("PropellerRoutine");
            //Tween speed
            propellerSpeedTweener.PlayForward();
        }
        else
        {
            //Stop
            propellersParticles[0].Stop();
            propellersParticles[1].Stop();
            //Tween speed
            propellerSpeedTweener.PlayReverse();
        }
    }

    /// <summary>
    /// Routine containing propellers rotation logic
    /// </summary>
    private System.Collections.IEnumerator PropellerRoutine()
    {
        //Get enumerator
        System.Collections.IEnumerator _propellerEnumerator = propellers.GetEnumerator();

        // One enumerator is reused, and Reset rewinds it after each pass so every propeller turns
        // once per frame.
        for (;;)
        {
            //Loop through propellers
            while (_propellerEnumerator.MoveNext())
            {
                (_propellerEnumerator.Current as Transform).Rotate(0, 0, Time.deltaTime
                    * Mathf.Lerp(0, propellerSpeed, propellerSpeedTweener.value));
            }

            //Rewind
            _propellerEnumerator.Reset();

            // Spin is Lerp(0, propellerSpeed, value) per second about z. For example, 900 at value
            // 0.5 gives 450 * deltaTime this frame.
            yield return null;
        }
    }
}
