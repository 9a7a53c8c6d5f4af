/*
 * Swaps the fonts of a fixed list of Text components when the language changes, using the
 * per-language font pairs from LanguageFontSwapperSettings. The saved fonts and sizes are restored
 * before each new swap. Original states are serialized but hidden, so any left in a saved object
 * are reverted in Awake. OnEnable reapplies the current language.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class LanguageFontSwapper : LanguageReciever
{
    bool isSwapped = false;
    
    [SerializeField]
    [HideInInspector]
    OrignalState[] RevertInfo;

    [SerializeField]
    Text[] possibleTargets = new Text[0];

    
    void Awake()
    {
        // Revert data left from an earlier swap is applied and dropped so the component starts
        // from the original fonts.
        if (RevertInfo != null)
        {
            for (int i = RevertInfo.Length - 1; i >= 0; i--)
                RevertInfo[i].DoRevert();
            RevertInfo = null;
        }
        isSwapped = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable ();
        ChangedLanguage(Language.CurrentLanguage);
    }


    [System.Serializable]
    class OrignalState
    {
        public Text Target;
        public Font Font;
        public int size;
        public OrignalState(Text _target)
        {
            Target = _target;
            if (_target != null)
            {
                Font = _target.font;
                size = _target.fontSize;
            }
        }

        public void DoRevert()
        {
            if (Target == null)
                return;
            Target.font = Font;
            Target.fontSize = size;
        }
    }
    public override void ChangedLanguage(LanguageCode _code)
    {
        if (isSwapped&& RevertInfo!=null)
        {
            for(int i=RevertInfo.Length-1; i>=0; i--)
            {
                RevertInfo[i].DoRevert();
            }
        }
        isSwapped = false;

       var swapInfo= LanguageFontSwapperSettings.GetInfo(_code);
        if (swapInfo == null)
            return;
        isSwapped = true;

        // Original states are captured only when none exist or the target list has grown. Later
        // swaps reuse them, so they keep the fonts seen at the first capture.
        if (RevertInfo==null || RevertInfo.Length < possibleTargets.Length)
        {
            RevertInfo = new OrignalState[possibleTargets.Length];
            for (int i = possibleTargets.Length - 1; i >= 0; i--)
                RevertInfo[i] = new OrignalState(possibleTargets[i]);
        }

        for (int i= possibleTargets.Length - 1; i >= 0; i--)
        {
            var swapTarget = possibleTargets[i];
            // The first matching source font, searched from the end of the list, wins. A
            // fontResize above zero scales the size and truncates it, so 0.8 × 20 gives 16. A
            // target with no matching font is left unchanged.
            for(int j=swapInfo.Swaps.Length-1; j>=0; j--)
            {
                var swap = swapInfo.Swaps[j];
                if (swap.Source == swapTarget.font)
                {
                    swapTarget.font = swap.Target;
                    if (swap.fontResize > 0f)
                        swapTarget.fontSize = (int)(swap.fontResize * swapTarget.fontSize);
                    break;
                }
            }
        }

    }

}
