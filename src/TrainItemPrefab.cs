/*
 * Extends a load item with a door animation: the first loaded mark plays Close, later loaded marks
 * jump to SetClose, and ResetPrefab clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Plugins;

public class TrainItemPrefab : LoadItemPrefab
{
    [SerializeField] protected Animator doorAnimation;
    [SerializeField] protected Image loadItemImage;
	
    private bool isLoaded;
    
    public override void Init(OtherQuestTask quest, System.Action refresh)
	{
		base.Init(quest, refresh);

        // Mirrors the sprite the base Init set on image, but keeps this copy hidden.
        loadItemImage.sprite = image.sprite;
		loadItemImage.enabled = false;
    }

    public void ResetPrefab()
    {
        isLoaded = false;
    }

    public override bool LoadedItem
    {
        set
        {
            if (value)
            {
                if (!isLoaded)
                {
                    // A zero crossfade duration switches to the state at once, without blending.
                    doorAnimation.CrossFade("Close", 0);
                    isLoaded = true;
                }
                else
                {
                    doorAnimation.CrossFade("SetClose", 0);
                }
            }

            // The base setter still runs for both true and false values.
            base.LoadedItem = value;
        }
    }
}
