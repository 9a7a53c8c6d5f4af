/*
 * Shows a training animation window for one state at a time. PlayAnim records the state and opens
 * the window. OnOpen activates the matching Animator, crossfades with zero duration into the state
 * named like the enum value, and localizes the title from that name. OnClose hides every listed
 * animator.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;

public class UITraningAnim : WindowBase
{
	public Button okButton;
	public TraningAnimation[] Animators_list;

	public Text TitleText;
    public static UITraningAnim instance;

    TraningAnimationEnum _currentState;

    /// <summary>
    /// Linear search returning the first entry whose State equals the current state, or null when
    /// none matches.
    /// </summary>
    Animator currentAnimator
    {
        get
        {
            foreach (TraningAnimation item in Animators_list)
                if (item.State.Equals(_currentState))
                    return item.Animation;

            return null;
        }
    }

    protected override void Awake()
    {
        instance=this;
        base.Awake();
    }
    public override void OnClose()
    {
        foreach (TraningAnimation item in Animators_list)
            item.Animation.gameObject.SetActive(false);
    

        okButton.onClick.RemoveAllListeners();
        base.OnClose();
    }



    public override void OnOpen()
    {
        // OnClose removes this listener, so reopening the window does not stack Close handlers.
        okButton.onClick.AddListener(() => { Close(); }) ;

        Animator animator = currentAnimator;
        animator.gameObject.SetActive(true);
		animator.CrossFade(_currentState.ToString(), 0);
        TitleText.text = Language.Get(_currentState.ToString());
		base.OnOpen();

    }


	public void PlayAnim(TraningAnimationEnum anim, bool _canSkip = true)
    {

        _currentState = anim;

		this.Open();
	}

}
