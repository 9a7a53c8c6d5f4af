/*
 * Keeps the scene's zone lists, hands out zone ids, looks up zones by index and routes
 * empty-ground clicks to zone selection and the unlock dialogs. Unless CustomController is set, it
 * also serves as the controller: it returns each zone's own price, reward and time and checks
 * player level and population. Awake registers the singleton and the click handler, and Apply
 * rebuilds every zone's state after loading. Each click on a clickable zone selects it or raises
 * OnActivate, then opens that zone's purchase or progress dialog.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class AreaManager : AreaInfoController
{
    public static AreaManager instance;

    /// <summary>
    /// Filled by Area.ApplyUnlockStatus with unlocked Normal zones only; it is not serialized and
    /// is rebuilt at runtime.
    /// </summary>
    [NonSerialized]
    public List<Area> AreasUnlocked;

    [NonSerialized]
    public int UnlockedByDefaultCount;

    private Area selectedArea;

    public AreaInfoController CustomController;

    private static AreaInfoController controller;

    public static System.Action OnActivate;

    #region Properties

    /// <summary>
    /// Highest id handed out so far, serialized so that ids stay unique across editor sessions;
    /// GetFreeID pre-increments, so the first id is 0.
    /// </summary>
    [SerializeField]
    private int maxID = -1;

    public int MaxID => maxID;

    public int GetFreeID()
    {
        return ++maxID;
    }

    [SerializeField] private List<Area> allAreas = new List<Area>();

    [SerializeField] private List<Area> areas = new List<Area>();
    /// <summary>
    /// areasOrdered backs the index lookup; Apply treats areas as ordinary zones and blockers as
    /// always locked.
    /// </summary>
    [SerializeField] private Area[] areasOrdered = new Area[0];

    [SerializeField] private List<Area> blockers = new List<Area>();

    public List<Area> Areas => areas;

    public List<Area> Blockers => blockers;

    public List<Area> AllAreas => allAreas;

    /// <summary>
    /// Builds a new list on each read, holding the zones that have a positive finish time.
    /// </summary>
    public List<Area> AreasInProgress => AllAreas.FindAll((x) => x.UnlockFinishTime > 0L);

    #endregion

    /// <summary>
    /// Группы, к которым относятся территории. Последняя группа - группа невидимых
    /// </summary>
    public string[] Groups = new[] { "Default" };

    public Area this[int _index]
    {
        get
        {
            // Indices outside areasOrdered give null.
            if (areasOrdered.IsInRange(_index))
            {
                return areasOrdered[_index];
            }
            return null;
        }
    }

    public static Area GetArea(int _index)
    {
        return instance[_index];
    }

    public static bool GetUnlocked(int _index)
    {
        Area _area = instance[_index];
        // An index with no zone counts as unlocked.
        return _area == null || _area.Unlocked;
    }

    public static AreaInfoController Controller
    {
        get
        {
            // Falls back to CustomController or to this manager; Awake sets the same value.
            if (controller == null)
            {
                controller = instance.CustomController ?? instance;
            }

            return controller;
        }
        private set => controller = value;
    }

    private void Awake()
    {
        instance = this;

        AreasUnlocked = new List<Area>(AllAreas.Count);

        GameCamera.OnEmptyClick += OnEmptyClick;

        UnlockedByDefaultCount = 0;

        // Counts default-open zones in Areas only, not in Blockers.
        foreach (var area in Areas)
        {
            if (area.UnlockedByDefault)
            {
                ++UnlockedByDefaultCount;
            }
        }

        Controller = CustomController ?? this;

    }

    private void OnDestroy()
    {
        GameCamera.OnEmptyClick -= OnEmptyClick;
    }

    /// <summary>
    /// Runs three passes. Normal zones keep their loaded state or open if they are open by default,
    /// and blockers are forced locked. Only then does every zone refresh its own clickability, so
    /// neighbour checks see settled flags.
    /// </summary>
    public void Apply()
    {
        foreach (var area in Areas)
        {
            area.Set(area.Unlocked || area.UnlockedByDefault, false);
        }

        foreach (var blocker in Blockers)
        {
            blocker.Set(false, false);
        }

        foreach (Area _area in AllAreas)
        {
            _area.Apply(false);
        }
    }


    public override bool GetAreaUnlockable(Area _area)
    {
        // Level is checked before population and each failure shows its own message, so a player
        // short on both sees only the level hint.
        if (Player.Current.level < _area.Level)
        {
            string _s = Language.Get("Level_needed").Replace("{0}", _area.Level.ToString());
            SoaringText.instance.Init(_s);

            return false;
        }

        if (Player.Current.Population.Value < _area.Population)
        {
            NeedPeopleMessages.Instance.Show(false);
            return false;
        }

        return true;
    }

    public override List<Item> GetAreaPrice(Area _area, List<Item> _customPrice)
    {
        return _customPrice;
    }

    public override List<Item> GetAreaReward(Area _area, List<Item> _customReward)
    {
        return _customReward;
    }

    public override int GetAreaUnlockTime(Area _area, int _customTime)
    {
        return _customTime;
    }

    #region Selection

    public void Activate(int areaIndex)
    {
        // A repeat click on the selected zone raises OnActivate instead of selecting it again.
        if (selectedArea == this[areaIndex])
        {
            OnActivate?.Invoke();
        }
        else
        {
            Select(areaIndex);
        }
    }

    private void Select(int areaIndex)
    {
        selectedArea = this[areaIndex];
        selectedArea.ToggleHighlight(true);
    }

    private void Deselect()
    {
        if (selectedArea != null)
        {
            selectedArea.ToggleHighlight(false);
            selectedArea = null;
        }
    }

    private void OnEmptyClick()
    {
        // Ignored unless the active player is the current one.
        if (!Player.Active.IsCurrent()) return;
        Vector3 pos = GameCamera.instance.ScreenPointToNavCoord();

        int _areaIndex = MapSimple.Instance.AreaGet(pos);

        // The clicked point is mapped to a zone index; a clickable zone is activated, and anything
        // else clears the selection.
        Area _selectedArea = this[_areaIndex];

        if (_selectedArea != null && _selectedArea.IsClickable)
        {
            Activate(_areaIndex);

            OnAreaSelect(_selectedArea);
        }
        else
        {
            Deselect();
        }
    }

    internal void OnAreaSelect(Area area)
    {
        // A zone with a timer first tries to finish; if the time has not yet come, the progress
        // window opens with a speed-up action.
        if (area.UnlockFinishTime > 0L)
        {
            if (area.DoUnlock()) return;
            GUIManager.Instance.GetWindow<UIProgressInterface>().Open(area.UnlockFinishTime, area.UnlockTime,
                Language.Get("area"),
                () =>
                {
                    area.SpeedUp();
                    WindowBase.Close<UIProgressInterface>();
                },
                () =>
                {
                    // Speed-up costs 0 until some non-default zone is unlocked or some zone's
                    // timer has elapsed; after that the price comes from the finish time.
                    if (instance.Areas.Contains(x => x.Unlocked && !x.UnlockedByDefault) ||
                        instance.Areas.Contains(x => x.UnlockFinishTime > 0 && x.UnlockFinishTime < Clocks.time))
                        return GamePricing.SpeedUpPrice(area.UnlockFinishTime);
                    else
                        return 0;
                });
        }
        else
        {
            // Finds the first non-currency price item the player lacks; when one exists, the
            // dialog adds a video offer for one unit of it.
            Item _missingItem = area.Price.Find(it => it.Category != ItemCategory.Currency && it.Count > Player.Current.Items.ItemCount(it.id));

            if (_missingItem != null)
            {
                UIDialog.Show(Language.Get("area"),
                    new UIDialog.Label(Extensions.Localize("expand_territory_text")),
                    new UIDialog.ItemListBuy(area.Price),
                    new UIDialog.VideoButton(new Item(_missingItem.id, 1), "item_area"),
                    new UIDialog.ButtonConfirm(() => { area.DoUnlock(); })
                );
            }
            else
            {
                UIDialog.Show(Language.Get("area"),
                    new UIDialog.Label(Extensions.Localize("expand_territory_text")),
                    new UIDialog.ItemListBuy(area.Price),
                    new UIDialog.ButtonConfirm(() => { area.DoUnlock(); })
                );
            }
        }
    }
    #endregion

    public static Area FindArea(Vector3 _position)
    {
        // Converts a world position to a zone through the same MapSimple lookup used for clicks.
        return Area.AreaManager[MapSimple.Instance.AreaGet(_position)];
    }
}
