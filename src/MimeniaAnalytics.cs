/*
 * Buffers timestamped analytics events and posts them in batches. Log appends FAEvent records to a
 * static list. DoSend merges them into any unsent packet kept in PlayerPrefs, saves the result and
 * posts it with bundle and device details. CheckWWW deletes the saved packet only after the server
 * answers OK. Update polls the request and sends every 60 seconds, and pause, resume and destroy
 * log session events.
 */
using UnityEngine;
using Mimenia.SDK.Config;
using System;
using System.Collections.Generic;

public class FAEvent {
    public AnalyticsTag tag;
    public long time;
    public string value;

    public FAEvent(AnalyticsTag pTag, long pTime, string pVal1 = "", string pVal2 = "") {
        tag = pTag;
        time = pTime;
        value = pVal1;
        if (!string.IsNullOrEmpty(pVal2))
            value += "/" + pVal2;
    }

    /// <summary>
    /// Joins time, numeric tag and optional value with "@": time 90, tag value 7 and values "a" and
    /// "b" give "90@7@a/b".
    /// </summary>
    public string serialized { get { return time.ToString() + "@" + ((uint)tag).ToString() + (string.IsNullOrEmpty(value) ? string.Empty : "@" + value); } }
}

public class MimeniaAnalytics : MonoBehaviour {
    public static long startSessionTime = 0;
    private static List<FAEvent> events = new List<FAEvent>();

    private static MimeniaAnalytics instance;

    private WWW www;
    private int packetNumber;

    private static int spoolperiod = 60;
    private float timer = spoolperiod;

    public static readonly string serverURL = "http://stats.example/analytics/";

    private static DateTime epochStartTime = new DateTime(1970,1,1);
    private int sessionNo;

    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
            CheckWWW();
            StartSesstion(false);
        } else {
            DestroyObject (gameObject);
        }
    }

    /// <summary>
    /// Set in Start, so the pause and destroy handlers ignore an object that never got past Awake,
    /// such as a duplicate destroyed there.
    /// </summary>
    bool started = false;

    void Start() {
        started = true;
    }

    void OnDestroy() {
        if (started)
            EndSession(false);
    }

    void OnApplicationPause(bool isPaused) {
        if (!started)
            return;
        
        if (isPaused) {
            EndSession(true);
        } else {
            StartSesstion(true);
        }
    }

    string CurrentExp() {
        if (Mimenia.SDK.Player.Current != null) {
            return Mimenia.SDK.Player.Current.Items.Experience.Count.ToString();
        }
        return string.Empty;
    }

    void StartSesstion(bool isContinue = false)
    {
        CheckWWW();

        if (isContinue)
            Log(AnalyticsTag.SESSION_CONTINUE, CurrentExp(), string.Empty);
        else
            Log(AnalyticsTag.SESSION_BEGIN, CurrentExp(), string.Empty);
    }


    void EndSession(bool isContinue = false)
    {
        if (isContinue) {
            Log(AnalyticsTag.SESSION_PAUSED, CurrentExp(), string.Empty);
        } else {
            Log(AnalyticsTag.SESSION_END, CurrentExp(), string.Empty);
        }

        DoSend();
    }

    void DoSend(bool pAttachItems = false) {
        // Only one request is in flight at a time. Returning here also skips the timer reset, so
        // Update retries every frame until CheckWWW clears the request.
        if (www != null)
            return;

        timer = spoolperiod;

        // Reloads the last acknowledged number, so a failed send reuses it: with A_PN at 4 the
        // post carries 5, and after a failure the next post carries 5 again.
        if (PlayerPrefs.HasKey("A_PN"))
            packetNumber = PlayerPrefs.GetInt("A_PN");

        packetNumber++;

        bool hasData = false;

        WWWForm form = new WWWForm();


        string packet = string.Empty;

        if (PlayerPrefs.HasKey("A_PK"))
        {
            packet = PlayerPrefs.GetString("A_PK");
            hasData = true;
        }

        if (events.Count > 0) {
            foreach(FAEvent fEvent in events)
				packet += ";" + fEvent.serialized;
            hasData = true;
        }


        // Saved before the request, so the events survive a failed post or a quit and are resent
        // with the next batch.
        PlayerPrefs.SetString("A_PK", packet);
        PlayerPrefs.Save();
        events.Clear();

        if(hasData)
        {
            form.AddField("BU", CurrentBundle.identifier);
            form.AddField("PL", CurrentBundle.platform.ToString());
            form.AddField("ID", Mimenia.SDK.Tools.NativeTools.IMEI);
            form.AddField("SN", sessionNo);
            form.AddField("PN", packetNumber);

            if (pAttachItems) {
                // Requires Player.Current; the serialized items are stripped of spaces, tabs and
                // line breaks.
                form.AddField("IT", Mimenia.SDK.Player.Current.Items.Serialize().ToString().Replace(" ", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty));
                form.AddField("VI", Mimenia.SDK.Tools.NativeTools.InstallerId);
            }

            form.AddField("VR", CurrentBundle.version);
            form.AddField("RE", CurrentBundle.revision);
            form.AddField("LN", Language.CurrentLanguage.ToString());
            form.AddField("PK", packet);
            www = new WWW(MimeniaAnalytics.serverURL, form);
        }
    }

    void CheckWWW() {
        if (www != null && www.isDone)
        {
            // Any other outcome keeps A_PK, so its contents are merged into the next post.
            if (string.IsNullOrEmpty(www.error) && www.text.Contains("OK")) {
                PlayerPrefs.SetInt("A_PN", packetNumber);
                PlayerPrefs.DeleteKey("A_PK");
                PlayerPrefs.Save();
            }
            www = null;
        }
    }

    void Update()
    {
        CheckWWW();

        timer -= Time.deltaTime;
        if (timer < 0)
            DoSend();
    }

    public static void Log(AnalyticsTag pTag, int pVal1) {
        Log(pTag, pVal1.ToString(), string.Empty);
    }

    public static void Log(AnalyticsTag pTag, string pVal1, int pVal2) {
        Log(pTag, pVal1, pVal2.ToString());
    }

    public static void Log(AnalyticsTag pTag, string pVal1 = "", string pVal2 = "") {
        // Times are whole UTC seconds since 1970. SESSION_BEGIN stores this moment and increments
        // the saved session counter A_SN. Session events keep absolute times, while all other
        // events store seconds since session begin, for example 1090 minus 1000 gives 90.
        long pMoment = (long)DateTime.UtcNow.Subtract(epochStartTime).TotalSeconds;
        if (pTag == AnalyticsTag.SESSION_BEGIN)
        {
            startSessionTime = pMoment;

            // Needs the instance set in Awake, which logs the first SESSION_BEGIN itself.
            if (PlayerPrefs.HasKey("A_SN"))
                instance.sessionNo = PlayerPrefs.GetInt("A_SN") + 1;
            else
                instance.sessionNo = 1;
            PlayerPrefs.SetInt("A_SN", instance.sessionNo);
            PlayerPrefs.Save();
        }
        else if(pTag != AnalyticsTag.SESSION_END && pTag != AnalyticsTag.SESSION_PAUSED && pTag != AnalyticsTag.SESSION_CONTINUE)
            pMoment -= startSessionTime;

        events.Add (new FAEvent (pTag, pMoment, pVal1, pVal2));
    }

    public static void Send(bool pAttachItems = false) {
        instance.DoSend(pAttachItems);
    }
}
