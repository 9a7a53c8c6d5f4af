/*
 * Sale window that reuses the storage confirmation but sells the entity instead. Init cancels
 * pending path changes for factories, farms and houses, and rebuilds a fenced house's fence to add
 * its price. It converts both prices to coins at 75 percent, shows the total, then lets the base
 * Init open the window and bind OK. OK removes a house's fence and sells for the computed coin
 * price.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Road;
using Mimenia.SDK.Fences;
using Mimenia.SDK;
using Mimenia.SDK.Plugins;

public class UISaleBuilding : UIMoveBuildingsInStorage
{
    [SerializeField]
    protected Button closeButton;
    [SerializeField]
    protected Image priceIcon;
    [SerializeField]
    protected Text priceText;

    /// <summary>
    /// Kept from Init to OkButtonClick, so the sale uses the amount shown.
    /// </summary>
    private Item priceItem;

    public static void Show(EntityBase entity)
    {
        GUIManager.Instance.GetWindow<UISaleBuilding>().Init(entity);
    }

    public override void Init(EntityBase entity)
    {
        bool isRoad =
            entity.EntityData.Category == EntityCategory.Factory ||
            entity.EntityData.Category == EntityCategory.Farm ||
            entity.EntityData.Category == EntityCategory.House;

        // isRoad is true only for factories, farms and houses; only these cancel pending path
        // changes.
        if (isRoad)
        {
            Path.Instance.CancelChanges();
        }

        Item fencePrice = null;
        if (entity.EntityData.Category == EntityCategory.House &&
            HouseFenceBuilder.Instance.FenceExists(entity.ID))
        {
            HouseFenceBuilder.Instance.ReBuild(entity.ID);
            fencePrice = HouseFenceBuilder.Instance.GetFencePrice(entity.ID);
        }

        Item entityPrice = entity.EntityData.GetSellPrice();
        int coinItemId = Player.Current.Items.Coins.id;

        // Non-coin prices are valued as BasicPrice times count, and coin prices by their count.
        // Casts truncate. For example, BasicPrice 10 with count 3 gives (int)(30 * 0.75f) = 22,
        // and a coin count of 3 gives (int)2.25 = 2.
        priceItem        = entityPrice.id != coinItemId 
            ? new Item(coinItemId, (int)(entityPrice.Data.BasicPrice * (int)entityPrice.Count * 0.75f))
            : new Item(coinItemId, (int)((int)entityPrice.Count * 0.75f));
        // Fence value is converted the same way and added to the coin total.
        if (fencePrice != null)
        {
            priceItem += fencePrice.id != coinItemId
            ? new Item(coinItemId, (int)(fencePrice.Data.BasicPrice * (int)fencePrice.Count * 0.75f))
            : new Item(coinItemId, (int)((int)fencePrice.Count * 0.75f));
        }

        priceIcon.sprite = priceItem.Data.icon;
        priceText.text   = priceItem.Count.ToString();

        houseIcon.sprite = entity.EntityData.icon;

        base.Init(entity);
    }

    public override void OkButtonClick(EntityBase entity)
    {
        Close();

        StartCoroutine(HUD.instance.ResetObject(false));

        // Only houses have their fence deleted, matching the fence check in Init.
        if (entity.EntityData.Category == EntityCategory.House)
        {
            HouseFenceBuilder.Instance.DeleteFence(entity.ID);
        }

        Player.Current.Entities.SaleEntity(entity, priceItem);
    }

    public override void OnOpen()
    {
        // Added on each open and removed in OnClose, so close handlers do not accumulate.
        closeButton.onClick.AddListener(() => Close());

        base.OnOpen();
    }

    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();

        base.OnClose();
    }
}
