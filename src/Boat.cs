using UnityEngine;

public class Boat : Vehicle
{
    /// <summary>
    /// Boat instance
    /// </summary>
    public static Boat instance;

    /// <summary>
    /// Particle system component
    /// </summary>
    private ParticleSystem particleSystem;

    /// <summary>
    /// Seconds required to return
    /// </summary>
    [SerializeField]
    private float cooldown;

    protected override void Awake()
    {
        //Call base Awake
        base.Awake();

        //Init instance
        instance = this;

        //Get particle system
        particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    protected override void Start()
    {
        // Placing the boat at its station waits for the player load event rather than running
        // here.
        Mimenia.SDK.Player.OnLoaded += OnLoad;
    }

    /// <summary>
    /// A boat that is gone (its scene unloaded) answers no more loads.
    /// </summary>
    private void OnDestroy()
    {
        Mimenia.SDK.Player.OnLoaded -= OnLoad;
    }

    protected void OnLoad(Mimenia.SDK.Player player, bool first)
    {
        //Stop
        StopCoroutine("StartPathRoutine");
        //Force station
        transform.position = path[path.nodes.Length - 1];
        // Faces along the last path segment, so the path needs at least two nodes.
        transform.rotation = Quaternion.LookRotation(
            path[path.nodes.Length - 1] - path[path.nodes.Length - 2]
            );

        // Set even mid-path, since the path routine was just stopped.
        available = true;
    }

    private void OnEnable()
    {
        //Toggle wiggling
        ToggleWiggle(true);
    }

    protected override void PathBegin()
    {
        base.PathBegin();

        //Enable tilt vehicle
        ToggleTilt(true);

        //Play particles
        particleSystem.Play();
    }

    protected override void PathDone()
    {
        //Disable tilt vehicle
        ToggleTilt(false);


        //Toggle particles
        particleSystem.Stop();

        //Check if we are at the platform
        var _atPlatform = path.nodes[path.nodes.Length - 1].transform.position == transform.position;

        // The position must equal the last node exactly, via Vector3 ==. Off-platform with a
        // negative cooldown defers arrival to the routine, and otherwise it completes at once.
        if (!_atPlatform && cooldown < 0)
        {
            StopCoroutine("PathDoneRoutine");
            StartCoroutine("PathDoneRoutine");
        }
        else
        {
            base.PathDone();
        }

    }

    private System.Collections.IEnumerator PathDoneRoutine()
    {
        while (cooldown > 0) yield return new WaitForSeconds(1);

        base.PathDone();
    }

    private void OnTap()
    {
        Debug.Log("tap");
    }
}
