/*
 * Shows a Google Mobile Ads interstitial when any of several game windows closes, but only if the
 * player has reached a minimum level, an ad is loaded and a cooldown has passed. Start creates the
 * ad, subscribes the window-closed events and the ad callbacks, and schedules a load five seconds
 * later. Every show outcome schedules the next load. Only an ad that starts opening stamps
 * lastShow, and the cooldown is an expression of the player's spending power. lastShow is static,
 * is persisted with player data under the "iad" key, and is compared against Clocks.time.
 */
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;

/// <summary>
/// Глобальный менеджер для показа сторонней невидео рекламы в приложении.
/// </summary>
public class InterstitialAdMimenia : MonoBehaviour
{
    /// <summary>
    /// Минимальный уровень, после которого будем отображать рекламу.
    /// </summary>
    [SerializeField] private int minLevel;
    /// <summary>
    /// Cooldown между показами.
    /// </summary>
    [SerializeField, ExpressionArgument("S", 0, "Player spending power")]
    private Expression cooldownTimeExp;
    /// <summary>
    /// Cooldown между показами, взятый из выражения.
    /// </summary>
    public int CoolDownTime => Mathf.RoundToInt((float) cooldownTimeExp.Evaluate(new Expression.Arg("S", Player.Current.LifeTimeValue.spendingPower)));

    /// <summary>
    /// Интерстишл.
    /// </summary>
    private InterstitialAd interstitialAd;

    /// <summary>
    /// Экземпляр <see cref="InterstitialAdMimenia"/>. Подходит для глобального доступа.
    /// </summary>
    protected static InterstitialAdMimenia instance;

    /// <summary>
    /// Ссылка на корутину, загружакющую интерстишл.
    /// </summary>
    private Coroutine adRequestRoutine;

    /// <summary>
    /// Время последнего показа рекламы.
    /// </summary>
    private static long lastShow = 0;

    private void Awake()
    {
        // The first instance wins; a later one removes only this component and leaves its
        // GameObject in place.
        if (instance != null)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
    }

    private void Start()
    {
        // The ad unit id comes from the bundle config. The ad object must exist before
        // SubscribeEvents attaches its callbacks.
        interstitialAd = new InterstitialAd(Mimenia.SDK.Config.BundleManager.GoogleInterstitialId);
        SubscribeEvents();
        RequestAd();
        
        // Registers Serialize and Deserialize so lastShow is saved and restored with player data
        // under "iad".
        PlayerData.SerializationSubscribe<JsonObject>("iad", Serialize, Deserialize);
    }

    private void RequestAd()
    {
        this.StartCoroutine(RequestInterstialAd(), ref adRequestRoutine);
    }

    private IEnumerator RequestInterstialAd()
    {
        // The five-second wait delays every load request, both the first one and each retry after
        // a show or a failure.
        yield return new WaitForSeconds(5f);
        interstitialAd.LoadAd(CreateAdRequest());
    }

    private AdRequest CreateAdRequest()
    {
        AdRequest.Builder builder = new AdRequest.Builder();
        string[] keywords = Mimenia.SDK.Config.BundleManager.AdsKeywords;
        if (keywords == null)
        {
            return builder.Build();
        }
            
        // Keywords are added from the last array element to the first, so an array [a, b] is added
        // as b then a.
        for (int i = keywords.Length - 1; i >= 0; i--)
        {
            builder.Keywords.Add(keywords[i]);
        }
        return builder.Build();
    }

    private void SubscribeEvents()
    {
        // Each of these windows calls ShowAd when it closes; UnsubscribeEvents must remove exactly
        // the same handlers.
        GUIElement<WindowBase>.GetElement<UISuperFriendly>().OnThisClosed += ShowAd;
        GUIElement<WindowBase>.GetElement<UILevelUpInterface>().OnThisClosed += ShowAd;
        GUIElement<WindowBase>.GetElement<UISettingsInterface>().OnThisClosed += ShowAd;
        GUIElement<WindowBase>.GetElement<UIBank>().OnThisClosed += ShowAd;
        GUIElement<WindowBase>.GetElement<UIProduceInterface>().OnThisClosed += ShowAd;
        GUIElement<WindowBase>.GetElement<UICarQuests>().OnThisClosed += ShowAd;
            
        interstitialAd.OnAdLoaded += OnInterstitialAdLoaded;
        interstitialAd.OnAdFailedToLoad += OnAdFailedLoaded;
        interstitialAd.OnAdOpening += OnAdOpening;
        interstitialAd.OnAdClosed += OnAdClosed;
        interstitialAd.OnAdLeavingApplication += OnAdLeavingApplication;
    }

    private void UnsubscribeEvents()
    {
        GUIElement<WindowBase>.GetElement<UISuperFriendly>().OnThisClosed -= ShowAd;  
        GUIElement<WindowBase>.GetElement<UILevelUpInterface>().OnThisClosed -= ShowAd;
        GUIElement<WindowBase>.GetElement<UISettingsInterface>().OnThisClosed -= ShowAd;
        GUIElement<WindowBase>.GetElement<UIBank>().OnThisClosed -= ShowAd;
        GUIElement<WindowBase>.GetElement<UIProduceInterface>().OnThisClosed -= ShowAd;
        GUIElement<WindowBase>.GetElement<UICarQuests>().OnThisClosed -= ShowAd;
            
        interstitialAd.OnAdLoaded -= OnInterstitialAdLoaded;
        interstitialAd.OnAdFailedToLoad -= OnAdFailedLoaded;
        interstitialAd.OnAdOpening -= OnAdOpening;
        interstitialAd.OnAdClosed -= OnAdClosed;
        interstitialAd.OnAdLeavingApplication -= OnAdLeavingApplication;
    }

    #region Events

    private void OnInterstitialAdLoaded(object sender, System.EventArgs args)
    {
    }
    
    private void OnAdFailedLoaded(object sender, System.EventArgs args)
    {
        // A failed load counts as not shown: the cooldown is untouched and a new load is
        // scheduled.
        HandleShowResult(false);
    }
    
    private void OnAdOpening(object sender, System.EventArgs args)
    {
        // Opening is treated as the successful show, so the cooldown starts here rather than on
        // close.
        HandleShowResult(true);
    }

    private void OnAdClosed(object sender, System.EventArgs args)
    {
    }
    
    private void OnAdLeavingApplication(object sender, System.EventArgs args)
    {
        HandleShowResult(false);
    }

    #endregion

    /// <summary>
    /// Метод глобального доступа к показу интерстишла.
    /// </summary>
    public static void ShowAd()
    {
        // IsInterstialAdReady returns false when instance is null, so instance is non-null in this
        // branch.
        if (IsInterstialAdReady())
        {
            instance.interstitialAd.Show();
        }
        else if (instance != null)
        {
            // When the ad cannot show, the not-shown path still requests a fresh load, which also
            // recovers after a failed one.
            instance.HandleShowResult(false);
        }
    }

    /// <summary>
    /// Проверка возможности показа интерстишла. 
    /// </summary>
    /// <returns> Можно - да! </returns>
    public static bool IsInterstialAdReady()
    {
        if (instance == null)
        {
            return false;
        }

        // Player.Current is checked before the cooldown test, because CoolDownTime dereferences
        // it.
        if (Player.Current == null)
        {
            return false;
        }

        if (!Player.Active.IsCurrent())
        {
            return false;
        }

        if (Player.Current.level < instance.minLevel)
        {
            return false;
        }

        if (!instance.interstitialAd.IsLoaded())
        {
            return false;
        }
        
        // The ad is ready only once Clocks.time exceeds lastShow plus the cooldown: with lastShow
        // 1000 and a cooldown of 60, time 1060 is refused and 1061 passes.
        if (lastShow + instance.CoolDownTime >= Clocks.time)
        {
            return false; 
        }

        return true;
    }

    /// <summary>
    /// Отметка о показе.
    /// </summary>
    /// <param name="isOk"> Получилось ли? </param>
    private void HandleShowResult(bool isOk)
    {
        if (isOk)
        {
            // Only a successful show stamps the time that the cooldown is measured from.
            lastShow = Clocks.time;
            Debug.Log("next availiable after " + CoolDownTime);
        }
        RequestAd();
    }

    /// <summary>
    /// Дестрой, освобождаем ресурсы.
    /// </summary>
    private void OnDestroy()
    {
        interstitialAd.Destroy();
        UnsubscribeEvents();
    }
    
    #region Serialization

    /// <summary>
    /// Сериализация таймера показа.
    /// </summary>
    /// <param name="_player"> Конкретный игрок. </param>
    /// <returns> json </returns>
    private JsonObject Serialize(Player _player)
    {
        JsonObject json = new JsonObject();
        json.Add("last", lastShow);
        return json;
    }

    /// <summary>
    /// Десериализация.
    /// </summary>
    /// <param name="_player"> Конкретный игрок. </param>
    /// <param name="_data"> json </param>
    private void Deserialize(Player _player, JsonObject _data)
    {
        //При первой загрузки ставим таким образом, чтобы было меньше суммы для показа.
        lastShow = Clocks.time;
        // lastShow has just been set to now, so a player with no saved value, or with data that
        // fails to read, waits a full cooldown after load before the first ad.
        try
        {
            if (_data != null && _data.ContainsKey("last"))
            {
                // The stored value replaces now. If "last" cannot be read, the exception is
                // swallowed and now is kept.
                lastShow = _data.Get("last", Clocks.time);
            }
        }
        catch
        {
            // ignored
        }
    }
        
    #endregion
}
