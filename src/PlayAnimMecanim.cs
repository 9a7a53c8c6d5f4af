/*
 * Plays an Animator clip chosen by rounding a float index, and replays only when the rounded index
 * changes. Reset fills the clip-name list from the child Animator's controller. A negative index
 * disables playback.
 */
using UnityEngine;

/// <summary>
/// List all anims, or find anim name in Mecanim representation, like "1hit"
/// </summary>
public class PlayAnimMecanim : MonoBehaviour {
    public Animator Anim;
    public string[] Animations;
    public float CurrentClipIndex = -1;

	private int previousClip = -1;

	void Reset () {
        Anim = GetComponentInChildren<Animator>(); 
        Animations = new string[Anim.runtimeAnimatorController.animationClips.Length];
        int i = 0;
        foreach (var t in Anim.runtimeAnimatorController.animationClips)
            Animations[i++] = t.name;
     	
	}  

	void Update () {
		if (CurrentClipIndex < 0)
			return;

		// Rounding makes 1.4 select clip 1 and 1.6 select clip 2.
		var index = Mathf.RoundToInt(CurrentClipIndex); 

		if (index == previousClip)
			return;

        Anim.Play(Animations.GetClamped(index)); 
		previousClip = index;
	}
}
