/*
 * Abstract base for a rewarded-video ad provider, reached through one static instance that a
 * subclass assigns. The static RewardVideoReady and ShowRewardVideo forward to that instance's
 * protected overrides, and ShowRewardVideo first wraps the caller's one-argument callback in a
 * four-argument one that also raises OnVideoShown. Cooldown time and pool size come from inspector
 * expressions evaluated against the current player's spending power.
 */
using UnityEngine;
using Mimenia.SDK;

public abstract class AdsMimenia : MonoBehaviour
{
    protected static AdsMimenia instance;
    [SerializeField, ExpressionArgument("S", 0, "Player spending power")]
    Expression cooldownTimeExp;

    [SerializeField, ExpressionArgument("S", 0, "Player spending power")]
    Expression poolSizeExp;

    public int CoolDownTime
    {
        get
        {
            // Evaluated on every read with S bound to the current player's spending power, then
            // rounded to the nearest integer, so a result of 29.6 gives 30; reading it
            // dereferences Player.Current.
            return Mathf.RoundToInt((float)cooldownTimeExp.Evaluate(new Expression.Arg("S", Player.Current.LifeTimeValue.spendingPower)));
        }
    }
    public int PoolSize
    {
        get
        {
            return Mathf.RoundToInt((float)poolSizeExp.Evaluate(new Expression.Arg("S", Player.Current.LifeTimeValue.spendingPower)));
        }
    }
    public delegate void onAdsShowCompleteFull(bool _isOk, string _type, double _value, string _actionID);

    public delegate void onAdsShowCompleteSimple(bool _isOk);
    public static event onAdsShowCompleteFull OnVideoShown;
    

    public static bool RewardVideoReady()
    {
        return instance.rewardVideoReady();
    }
    protected abstract bool rewardVideoReady();
    public static void ShowRewardVideo(onAdsShowCompleteSimple pOnAdsShowComplete, string _actionID)
    {
        // The wrapper gives the caller only the shown flag and raises OnVideoShown with the
        // _actionID passed here, not the action string the provider hands back. Both calls go
        // through instance.CallTimeout with 0f rather than running directly.
        onAdsShowCompleteFull lambda = (bool _isShown, string _type, double _value, string _action) => 

                instance.CallTimeout(() =>
                {
                    if (pOnAdsShowComplete != null)
                        pOnAdsShowComplete.Invoke(_isShown);

                    if (OnVideoShown != null)
                        OnVideoShown.Invoke(_isShown, _type, _value, _actionID);
                }, 0f);

        


        instance.showRewardVideo(lambda, _actionID);
    }

    protected string lastAction = string.Empty;
    /// <summary>
    /// Overrides call this base so that lastAction holds the action of the latest show request,
    /// which the provider reports back with the result.
    /// </summary>
    protected virtual void showRewardVideo(onAdsShowCompleteFull pOnAdsShowComplete, string _actionID)
    {
        lastAction = _actionID;
    }
}
