using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
///     SDK component. Contains tutorials states.
/// </summary>
/// <remarks>
///     Requires Player.Current to work properly.
/// </remarks>
public class Tutorials : PlayerStored
{
    /// <summary>
    ///     Savegame path.
    /// </summary>
    public const string NameShort = "tut";
    
    public const string NameFull = "Tutorials";

    private static readonly List<Tutorial> Active = new List<Tutorial>();

    private static WeakReference<Tutorials> current;

    public static Tutorials Current
    {
        get { Tutorials t = current; if (t == null || t.Player != Player.Current) current = t = Player.Current.GetComponent<Tutorials>(); return t; }
    }

    private static bool executeEvents = true;

    private readonly Dictionary<string, int> playCount = new Dictionary<string, int>();

    /// <summary>
    ///     Called when user meets new tutorial. int - amount of times is began
    /// </summary>
    public static event System.Action<Tutorial, int> OnBegin;

    public static event System.Action<Tutorial, int> OnEnd;

    public static event System.Action OnUpdate;

    static Tutorials()
    {
        Player.CanSave += PlayerOnCanSave;
    }

    private static Player.CanSaveDelegate chg;

    private static void PlayerOnCanSave(ref bool _canSave)
    {
        var allWeak = true;
        // Any one active tutorial that is not weak vetoes saving; weak tutorials never block it.
        for (int i = Active.Count-1; i >= 0; i--)
        {
            if (!Active[i].IsWeak)
            {
                allWeak = false;
                break;
            }
        }
        // AND-ed into the shared flag so this handler can only forbid a save, never re-allow one
        // another handler refused.
        _canSave &= allWeak;
    }

    private void Awake()
    {
        Player.OnBeforeLoad += CancelingPlaying;
    }

    private void CancelingPlaying(Player _player, bool _isFirstLoad)
    {
        // The first load of the current player keeps running tutorials; any other load stops them
        // all.
        if(_isFirstLoad && _player.IsCurrent())
            return;
        
        // Stop() checks this flag, so tutorials stopped by a load fire no OnEnd; it is restored
        // afterwards.
        executeEvents = false;

        // Iterates backwards because Stop() removes the tutorial from Active during the loop.
        for (int i = Active.Count - 1; i >= 0; i--)
            Active[i].Stop();

        executeEvents = true;
    }

    /// <summary>
    ///     Starts new tutorial.
    /// </summary>
    /// <remarks>
    ///     Called from Tutorial and never should be used directly.
    ///     Proceed for new tutorial requires Player.Current to be loaded.
    /// </remarks>
    public static void Begin(Tutorial _tutorial)
    {
        Active.Add(_tutorial);

        // Counts the play as it begins: a key never seen before yields 1, so OnBegin receives the
        // new total, not the old one.
        var oldCount = Current.playCount.Request(_tutorial.SavegameKey) + 1;
        Current.playCount[_tutorial.SavegameKey] = oldCount;
        OnBegin.Execute(_tutorial, oldCount);
    }

    /// <summary>
    ///     Stops running tutorial.
    /// </summary>
    /// <remarks>
    ///     Called from Tutorial and never should be used directly.
    /// </remarks>
    public static void Stop(Tutorial _tutorial)
    {
        Active.Remove(_tutorial);

        if (executeEvents)
        {
            // Reports the count stored at Begin, so it matches what OnBegin received for this run.
            OnEnd.Execute(_tutorial, Current.playCount.Request(_tutorial.SavegameKey));
        }
    }

    /// <summary>
    ///     Checks whether tutorial is running.
    /// </summary>
    public static bool IsPlaying(Tutorial _tutorial)
    {
        return Active.Contains(_tutorial);
    }

    /// <summary>
    ///     Returns how many times tutorial was played.
    /// </summary>
    public static int PlayCount(Tutorial _tutorial)
    {
        if (_tutorial == null)
            return 0;
        return Current.playCount.Request(_tutorial.SavegameKey);
    }

    /// <summary>
    ///     Sets amount of plays before its first play (useful for loading from server).
    /// </summary>
    public static void PlayeCountSet(Tutorial _tutorial, int _count)
    {
        // Overwrites whatever count is stored, including one built up by earlier plays.
        Current.playCount.Replace(_tutorial.SavegameKey, _count);
    }

    private void Update()
    {
        OnUpdate.Execute();
    }


    /// <summary>
    ///     Serializes playCount.
    /// </summary>
    public override JsonObject Serialize()
    {
        JsonObject jsonData = new JsonObject();
        
        foreach (var el in playCount)
        {
            // Empty keys and counts of zero or less are left out, so they read back as missing
            // after load.
            if(string.IsNullOrEmpty(el.Key))
                continue;
            
            if(el.Value <= 0)
                continue;

            jsonData.Add(el.Key, el.Value);
        }

        return jsonData;
    }

    /// <summary>
    ///     Deserializes playCount.
    /// </summary>
    public override void Deserialize(JsonObject _data)
    {
        // Cleared first so counts absent from the save do not survive from a previous player.
        playCount.Clear();
        if (_data != null)
        {
            foreach (var kvp in _data)
            {
                // Duplicate keys in the data would throw here; values that cannot be cast fall
                // back to 0.
                playCount.Add(kvp.Key, kvp.Value.Cast(0));
            }
        }
    }
}
