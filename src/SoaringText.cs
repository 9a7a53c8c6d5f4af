/*
 * Shows a floating message, either a level requirement or free text, and plays a color and scale
 * tween that ends by hiding it. An Init call only takes effect while the text is hidden. The
 * animation then starts once delay seconds pass or the game camera raises preClick. Hide runs when
 * the scale tween ends or any GUIManager window opens. It raises hideMessage and stops everything.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class SoaringText : MonoBehaviour
{
	[SerializeField]
    private Text text;

	[SerializeField]
	private TweenColor colorTweener;

	[SerializeField]
	private TweenScale scaleTweener;

	public float delay;

    private int prevLvl;

    public static SoaringText instance;

    public delegate void HideMessage();

    public event HideMessage hideMessage;

    /// <summary>
    /// Length of both tweens. Init(string) leaves it as it is, so it keeps the value from the last
    /// level Init, or 1 if there was none.
    /// </summary>
    private float duration = 1f;

    private const string needLevelKey = "Level_needed";

    public void Init(int level, float duration = 1f)
    {
        // While a message is showing, further calls are ignored rather than replacing it.
        if (!this.text.gameObject.activeSelf)
        {
            // Removing before adding keeps AnimStart subscribed only once, even if an earlier
            // message never started.
            GameCamera.instance.preClick -= AnimStart;
            GameCamera.instance.preClick += AnimStart;
            text.gameObject.SetActive(true);
            text.gameObject.transform.localScale = Vector3.one;
            text.color = Color.white;
            // For level 5, each "{0}" in the localized string becomes "5".
            text.text = Language.Get(needLevelKey).Replace("{0}", level.ToString());
            this.duration = duration;

            StopCoroutine("WaitStart");
            StartCoroutine("WaitStart");
        }
    }

    public void Init(string pText)
    {
        if (!text.gameObject.activeSelf)
        {
            GameCamera.instance.preClick -= AnimStart;
            GameCamera.instance.preClick += AnimStart;
            text.gameObject.SetActive(true);
            text.gameObject.transform.localScale = Vector3.one;
            text.color = Color.white;
            text.text = pText;

            StopCoroutine("WaitStart");
            StartCoroutine("WaitStart");
        }
    }

    public void UpdateText(string pText)
    {
        text.text = pText;
    }

    public bool IsActive()
    {
        return text.gameObject.activeSelf;
    }

    public void Hide()
    {
        if (hideMessage != null)
            hideMessage();
        text.gameObject.SetActive(false);
        scaleTweener.enabled = false;
        colorTweener.enabled = false;
        // By name, as it was started, so the waiting routine itself is stopped.
        StopCoroutine("WaitStart");
    }

    private void OnEnable()
    {
        GUIManager.OnWindowOpened += GuiManagerOnOnWindowOpened;
    }

    private void OnDisable()
    {
        GUIManager.OnWindowOpened -= GuiManagerOnOnWindowOpened;
    }

    private void GuiManagerOnOnWindowOpened(WindowBase windowBase)
    {
        Hide();
    }

    private void Awake()
    {
        instance = this;
    }

    private void AnimStart()
    {
        // Replacing the list rather than adding to it leaves Hide as the only finish callback,
        // however often AnimStart runs.
        scaleTweener.onFinished = new List<EventDelegate>() { new EventDelegate(Hide) };
        colorTweener.duration = duration;
        scaleTweener.duration = duration;
        scaleTweener.ResetToBeginning();
        colorTweener.ResetToBeginning();
        colorTweener.PlayForward();
        scaleTweener.PlayForward();
        GameCamera.instance.preClick -= AnimStart;
    }

    private IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(delay);
        AnimStart();
    }
}
