/*
 * Switches the scene between the home player and a visited friend's player. LoadFriend and
 * ReturnHome both save the current player, queue the active one for unloading and start a load
 * tracked by WaitForLoad, with isLoading blocking overlapping requests. Queued players are
 * unloaded from a one-shot OnBeforeLoad handler, so the old player stays in place until the new
 * load begins.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.SocialPlatforms;
using JetBrains.Annotations;
using UnityEngine;


public class Players : MonoBehaviour {
    
    private static Players Instance;

    [CanBeNull]
    private static List<Player> playersToUnload = new List<Player>();

    private static Player player;
    
    [CanBeNull]
    public static Player ActiveOrLoading => player;
    
    
    private static bool isLoading = false;
    
    private void Awake() {
        Instance = this;
        player = Player.Current;
    }

    public static void LoadFriend(string _id, string name = null) {
        if (isLoading || EntitiesController.Loading) {
            return;
        }
        
        Player.Current.Save(false, false);
        
        playersToUnload.Add(player);

        // Removing before adding keeps the handler subscribed only once, even if an earlier
        // request never fired it.
        Player.OnBeforeLoad -= OnBeforeLoad;
        Player.OnBeforeLoad += OnBeforeLoad;

        player = Player.Create();
        player.name = name ?? _id;
        isLoading = true;
        Instance.StartCoroutine(WaitForLoad(player.Load(_id), _id));
    }
    
    public static void LoadFriend(SocialManager.SocialData pFriend) {
        LoadFriend(pFriend.id, pFriend.name);
    }
    
    private static void OnBeforeLoad(Player _player, bool _firstLoad) {
        Player.OnBeforeLoad -= OnBeforeLoad;
        
        Unload();
    }
    
    public static void ReturnHome() {
        // Also returns when the active player is already the current one, meaning the player is
        // already home.
        if (isLoading || player != null && player.IsCurrent() || EntitiesController.Loading) {
            return;
        }
        
        Player.Current.Save(false, false);

        playersToUnload.Add(player);

        Player.OnBeforeLoad -= OnBeforeLoad;
        Player.OnBeforeLoad += OnBeforeLoad;
        
        player = Player.Current;
        player.SetEnabled(true);
        isLoading = true;
        Instance.StartCoroutine(WaitForLoad(player.Load()));
    }
    
    private static IEnumerator WaitForLoad(Coroutine _loadingRoutine, string _id = null) {
        yield return _loadingRoutine;
        
        isLoading = false;
        if (!player.Loaded) {
            // A failed load never took the friend's id, so the reminder goes to the id that was asked for.
            var id = _id ?? player.UserId;
            UIDialog.Show(Extensions.Localize("Error"), Extensions.Localize("friend_missing"), new[] {
                new UIDialog.ButtonDefault(Extensions.Localize("friend_remind"), () => {
                    SocialManager.FacebookPostFriendReminder(id);
                }),
            });

            // The current player becomes active again and must survive the unload, while the
            // failed friend player is queued for removal. Clearing player lets the following
            // ReturnHome pass its guard.
            playersToUnload.Remove(Player.Current);
            playersToUnload.Add(player);

            player = null;
            ReturnHome();
        }
    }

    private static void Unload() {
        if (playersToUnload.Count == 0) {
            return;
        }
        foreach (var p in playersToUnload) {
            if (p == null) {
                continue;
            }
            
            p.SetEnabled(false);
            // The current player is only disabled, never destroyed, since ReturnHome reuses it.
            if (!(p.IsCurrent())) {
                Destroy(p.gameObject);
            }
        }
        playersToUnload.Clear();
        
        Player.Current.CallTimeout(System.GC.Collect, 1);
    }
}
