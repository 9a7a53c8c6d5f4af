/*
 * Records the local player's left-button mouse input frame by frame into a byte stream, keeps a
 * short list of replays in the player's save, and plays one back. Recording starts after the
 * player's own save loads, using the random seed captured just before that load, and on quit the
 * running recording is stored into the list. Playback loads the replay's save under the same seed
 * and switches Mimenia.SDK.Input to manual mode. It then feeds the stored events in, one recorded
 * frame per game frame, with the recorded delta time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Mimenia.SDK;

using UnityEngine;
using Input = Mimenia.SDK.Input;

public class ReplayManager : PlayerStoredOptional
{
    public const string NameShort = "rpl";
    public const string NameFull = "Replays";
    private int lastSeed;
    public List<Replay> Replays = new List<Replay>();

    public const int MaxReplayCount = 3;
    public const int UnremovedReplayCount = 1;

    private const long msSample = 200000L;

    /// <summary>
    /// One list of random draws per playback, with the newest playback first.
    /// </summary>
    public List<List<RandomInfo>> randomValues = new List<List<RandomInfo>>();


    public virtual string GetNameShort()
    {
        return NameShort;
    }

    public virtual string GetNameFull()
    {
        return NameFull;
    }

    private void Awake()
    {
        Player.OnBeforeLoad += GetLastSeed;
        Player.OnLoaded += OnLoaded;
        Player.CanSave += PlayerOnCanSave;
    }

    /// <summary>
    /// Saving is blocked from playback on, until the player's own save is loaded again, so the
    /// replayed state is never written over the real save.
    /// </summary>
    private void PlayerOnCanSave(ref bool _canSave)
    {
        if (IsPlaying || replayPlaying != null)
            _canSave = false;
    }

    /// <summary>
    /// Hooked to OnBeforeLoad, so the seed read is the one in force when the load starts. It is
    /// skipped during playback, where SetSeed sets the seed instead.
    /// </summary>
    private void GetLastSeed(Player _player, bool _firstLoad)
    {
        if (_player == Player && !IsPlaying)
        {
            lastSeed = global::Random.seed;
            Debug.Log("Last seed: " + lastSeed);
        }
    }

    private void OnDestroy()
    {
        Player.OnBeforeLoad -= GetLastSeed;
        Player.OnLoaded -= OnLoaded;
        Player.CanSave -= PlayerOnCanSave;
    }

    private void OnLoaded(Player _player, bool _firstLoad)
    {
        // Only a load of this manager's own, current player outside playback starts a recording.
        // Clearing replayPlaying here is what lets saving resume after a playback.
        if (_player == Player && Player.IsCurrent() && !IsPlaying)
        {
            replayPlaying = null;
            StartRecording(false);
        }
    }

    public override JsonObject Serialize()
    {
        // On quit the running recording is finished and added to the list first, so it is written
        // out with the rest.
        if (IsRecording && Player.IsQuitting && Player.IsCurrent())
        {
            SaveRecording(StopRecording());
        }

        JsonObject data = new JsonObject();

        JsonArray replaysData = new JsonArray(Replays.Count);
        foreach (Replay replay in Replays)
            replaysData.Add(replay.Serialize());

        data["r"] = replaysData;

        return data;
    }

    public override void Deserialize(JsonObject _data)
    {
        Replays.Clear();

        // A null _data or a missing "r" leaves the list empty.
        JsonArray replaysData = _data?.Get("r", (JsonArray) null);
        if (replaysData != null)
            foreach (JsonObject data in replaysData)
            {
                Replay replay = new Replay();
                replay.Deserialize(data);
                Replays.Add(replay);
            }
    }

    private void SaveRecording(Replay _replay)
    {
        if (_replay == null)
            return;

        // With UnremovedReplayCount 1 and MaxReplayCount 3, the first replay A goes to index 0 and
        // stays there. Later ones go to index 1, so B, C and D give [A,B], [A,C,B], then
        // [A,D,C,B], and the trim to three drops B.
        Replays.Insert(Replays.Count < UnremovedReplayCount ? 0 : UnremovedReplayCount, _replay);

        if (Replays.Count > MaxReplayCount)
            Replays.RemoveAt(Replays.Count - 1);
    }

    #region Recording


    public bool IsRecording { get; private set; }

    private MemoryStream stream;
    private Replay replay;

    private long timeStart;

    public void StartRecording(bool _autosave = true)
    {
        // Only a call with _autosave false records; a true call logs and returns.
        if (_autosave)
        {
            Debug.Log("Can't start a recording - saving is disabled");
            return;
        }

        IsRecording = true;

        if (_autosave)
            Player.Current.Save();

        replay = new Replay();
        replay.ReadSettings();

        if (!_autosave)
        {
            // Keeps the seed captured before the load rather than the current one, since playback
            // sets that seed before loading the same save.
            replay.RandomSeed = lastSeed;
        }

        // The current mouse state becomes the baseline, so Update writes only changes from it.
        mousePos = UnityEngine.Input.mousePosition;
        mouseClick = UnityEngine.Input.GetMouseButton(0);

        touchCount = UnityEngine.Input.touchCount;
        for (int index = touchCount - 1; index >= 0; --index)
            touches[index] = UnityEngine.Input.GetTouch(index);


        // записываем реплей в отдельный стрим, чтобы получить только действия игрока
        stream = new MemoryStream();

        timeStart = DateTime.Now.Ticks;
    }

    public Replay GetRecording()
    {
        if (!IsRecording)
            return null;

        zipLoader zip = new zipLoader();

        // The raw event bytes become base64 text in a zip entry named "log", and the zip is
        // base64-encoded again for Stream. CPlay undoes these steps in reverse order.
        byte[] zipped = zip.getZip("CityBuilderFile", new Dictionary<string, string> { { "log", Convert.ToBase64String(stream.ToArray()) } });
        Debug.Log("Zipped size: " + zipped.Length + "bytes");
        replay.Stream = Convert.ToBase64String(zipped);

        // The same Replay instance is returned each time, and a later call overwrites its Stream.
        return replay;
    }

    public Replay StopRecording()
    {
        if (!IsRecording)
            return null;

        Replay replay = GetRecording();

        IsRecording = false;

        stream.Close();
        stream = null;

        return replay;
    }


    private static float wheelAxis = 0;
    private static Vector3 mousePos;
    private static bool mouseClick;

    private static int touchCount;
    private static Touch[] touches = new Touch[5];

    #endregion
    #region Playback



    public bool IsPlaying { get; private set; }
    private Replay replayPlaying;

    public void Play(Replay _replay)
    {
        // Any running recording is ended and its result dropped, not saved.
        StopRecording();

        StartCoroutine(CPlay(_replay));
    }

    /// <summary>
    /// Down and Up each last one played frame: Down then becomes Held and Up becomes NotPressed,
    /// because the stream holds only changes.
    /// </summary>
    private void UpdateMouseState()
    {
        switch (Input.GetMouseButtonState(0))
        {
            case Input.MouseState.Down:
                Debug.Log("Mouse state: Held");
                Input.SetMouseButton(0, Input.MouseState.Held);
                break;
            case Input.MouseState.Up:
                //реплей не записывает информацию если мышка не движется
                //поэтому создаем ивент, когда мышка перестала нажиматься

                Debug.Log("Mouse state: NotPressed");
                Input.SetMouseButton(0, Input.MouseState.NotPressed);
                break;
        }
    }

    private IEnumerator CPlay(Replay _replay)
    {
        zipLoader zip = new zipLoader();

        //----------
        // LOAD

        byte[] bytes = Convert.FromBase64String(_replay.Stream);
        bool unzipped = zip.LoadZip(bytes, "CityBuilderFile");

        if (!unzipped)
        {
            Debug.LogError("Error loading steam!");
            yield break;
        }

        byte[] inputBytes = Convert.FromBase64String(zip.loaded["log"]);

        zip.loaded.Clear();
        bytes = Convert.FromBase64String(_replay.Savedata);
        // The archive name depends on whether this player is the current one, and the same choice
        // picks the user id passed to Load below.
        unzipped = zip.LoadZip(bytes, Player.IsCurrent() ? "CityBuilderFile" : Player.UserId);

        if (!unzipped)
        {
            Debug.LogError("Error loading replay savedata!");
            yield break;
        }

        Debug.Log("Loading replay savegame");
        
        replayPlaying = _replay;
        IsPlaying = true; 
        Input.ManualInputMode = true;
        // Elements of a new array hold Down, so the button is set to NotPressed before any event
        // arrives.
        Input.SetMouseButton(0, Input.MouseState.NotPressed);

        currentValuesList = new List<RandomInfo>();
        randomValues.Insert(0, currentValuesList);

        StartCoroutine(GameCamera.instance.Start());

        Debug.Log("Setting seed before load");
        // SetSeed runs when this load begins and gives it the recorded seed. It is unhooked once
        // the load finishes.
        Player.OnBeforeLoad += SetSeed;
        yield return Player.Load(zip.loaded, Player.IsCurrent() ? null : Player.UserId);


        Player.OnBeforeLoad -= SetSeed;
        Debug.Log("Loaded");

        long startTime = DateTime.Now.Ticks / msSample;

        int pos = 0;

        while (pos < inputBytes.Length)
        {
            // Each record is one InputType byte plus its payload. Frame carries a 4-byte float
            // delta time, MousePosition two 2-byte coordinates, MouseClick one byte (nonzero for
            // pressed), and MouseWheel a 4-byte float.
            InputType code = (InputType)inputBytes[pos++];

            switch (code)
            {
                case InputType.Frame:
                    float dt = StreamReadFloat(inputBytes, ref pos);

                    // Records after this Frame, up to the next one, are applied in the frame that
                    // starts after this yield.
                    yield return null;

                    UpdateMouseState();

                    UnityEngine.Debug.Log($"Overriding delta time from {Time.deltaTime} to {dt}");

                    // captureDeltaTime makes Unity report dt as Time.deltaTime, so game time
                    // advances in the recorded steps.
                    Time.captureDeltaTime = dt;
                    break;
                case InputType.MouseClick:
                    Input.MouseState newState = inputBytes[pos++] > 0 ? Input.MouseState.Down : Input.MouseState.Up;
                    Debug.Log("Mouse state: " + newState);
                    Input.SetMouseButton(0, newState);
                    break;
                case InputType.MousePosition:
                    uint x = StreamReadUShort(inputBytes, ref pos);
                    uint y = StreamReadUShort(inputBytes, ref pos);
                    Input.mousePosition = new Vector3(x, y, 0);
                    Debug.Log("Mouse pos: " + x + ", " + y);
                    break;
                case InputType.MouseWheel:
                    float wheel = StreamReadFloat(inputBytes, ref pos);
                    Input.SetAxis("Mouse ScrollWheel", wheel);
                    Debug.Log("Mouse wheel: " + wheel);
                    break;
            }
        }
        // Undoes the playback hooks, and setting captureDeltaTime to 0 returns Unity to real frame
        // time.
        Random.OnNext -= OnNext;
        Time.captureDeltaTime = 0;
        IsPlaying = false;
        Input.ManualInputMode = false;
        yield break;
    }

    private void SetSeed(Player _player, bool _firstLoad)
    {
        Debug.Log("Setting seed");
        global::Random.seed = replayPlaying.RandomSeed;
        Random.OnNext += OnNext;
    }

    private List<RandomInfo> currentValuesList;
    /// <summary>
    /// One random draw seen during playback: its value, the stack trace passed with it, and the
    /// seed read when the event fired.
    /// </summary>
    public class RandomInfo
    {
        public float Value;
        public string StackTrace;
        public int Seed;
    }
    private void OnNext(float _value, string _trace)
    {
        currentValuesList.Add(new RandomInfo() {Value = _value, StackTrace = _trace, Seed = global::Random.seed});
    }

    #endregion

    #region Save/Load instructions

    private float StreamReadFloat(byte[] _stream, ref int _position)
    {
        // Moves _position past the value and reads at the old position, so from 5 it reads bytes 5
        // to 8 and leaves 9.
        return BitConverter.ToSingle(_stream, (_position += 4) - 4);
    }

    private ushort StreamReadUShort(byte[] _stream, ref int _position)
    {
        return BitConverter.ToUInt16(_stream, (_position += 2) - 2);
    }

    private int StreamReadInt(byte[] _stream, ref int _position)
    {
        return BitConverter.ToInt32(_stream, (_position += 4) - 4);
    }

    private void WriteFrameInfo()
    {
        stream.WriteByte((byte)InputType.Frame);
        _MemoryStreamHelper.Write(stream, Time.deltaTime);
    }

    private void WriteMousePos()
    {
        // Positions are only recorded while the left button is held.
        if (!UnityEngine.Input.GetMouseButton(0))
            return;

        stream.WriteByte((byte)InputType.MousePosition);
        // Coordinates are cast to ushort, dropping the fraction, to match the 2-byte reads in
        // CPlay.
        _MemoryStreamHelper.Write(stream, (ushort)mousePos.x);
        _MemoryStreamHelper.Write(stream, (ushort)mousePos.y);

        Debug.Log("Wrote mouse positon. Took 5 bytes. Total: " + stream.Length);
    }

    private void WriteMouseClick()
    {
        stream.WriteByte((byte)InputType.MouseClick);
        stream.WriteByte((byte)(mouseClick ? 1 : 0));

        Debug.Log("Wrote mouse pressed: " + mouseClick + ". Took 2 bytes. Total: " + stream.Length);
    }

    private enum InputType : byte
    {
        Frame, MousePosition, MouseClick, MouseWheel
    }

    #endregion

    private void Update()
    {
        if (!IsRecording)
            return;

        WriteFrameInfo();

        bool mouse = UnityEngine.Input.GetMouseButton(0);

        if (mouse)
        {
            // A squared distance over 5 means a move beyond about 2.24 pixels: (2,1) gives 5 and
            // is skipped, while (2,2) gives 8 and is written. Small moves add up, since mousePos
            // changes only on a write.
            if ((mousePos - UnityEngine.Input.mousePosition).sqrMagnitude > 5f)
            {
                mousePos = UnityEngine.Input.mousePosition;
                WriteMousePos();
            }
        }

        // A click record follows any position record written in the same frame.
        if (mouseClick != mouse)
        {
            mouseClick = mouse;
            WriteMouseClick();
        }
    }
}
