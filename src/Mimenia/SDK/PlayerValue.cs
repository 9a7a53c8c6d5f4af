/*
 * Tracks a player's purchases, validates their receipts through a Firebase callable function, and
 * derives a lifetime value and a spending power from them. RegisterPurchase queues a Pending entry
 * and validates it shortly after. Entries still holding a receipt are retried on load, save and
 * app resume while online. A receipt gets two chances: the first rejection marks it ReEval and the
 * second NotValid, while acceptance marks it Valid and adds its bank price to crudeLTV. Purchases,
 * gems spent and crudeLTV are persisted through Serialize and Deserialize.
 */
using Mimenia.SDK;
using Firebase;
using Firebase.Functions;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Модуль, отвечающий за подсчет LTV
/// </summary>

namespace Mimenia.SDK
{
public class PlayerValue : PlayerStored
{
    public const string NameShort = "ltv";
    public const string NameFull = "Life Time Value";

    public static Action<string, float, string> OnPurchaseValidated;

    public enum PurchaseStatus
    {
        Pending,
        Valid,
        NotValid,
        ReEval // Повторная валидация чека
    }

    public class PurchaseData
    {
        public string receipt;
        public string transactionId;
        public string packageId;

        public string isoCurrencyCode;
        public float localizedPrice;
        public PurchaseStatus status;

        public PurchaseData(JsonObject data)
        {
            receipt = data.Get("r", "");
            transactionId = data.Get("id", "");
            packageId = data.Get("pack", "");
            isoCurrencyCode = data.Get("iso", "USD");
            localizedPrice = data.Get("price", 0f);
            status = (PurchaseStatus) data.Get("st", 0);
        }

        public PurchaseData(string _receipt, string _transactionId, string _packageSKU, string _currency, float _price)
        {
            receipt = _receipt;
            transactionId = _transactionId;
            isoCurrencyCode = _currency;
            localizedPrice = _price;
            status = PurchaseStatus.Pending;

            // The store SKU is mapped to the bank offer's untagged _tag, which Validate later
            // looks up with getByTag; an unknown SKU is kept as it is.
            IAP.VirtualGood vgPack = IAP.BankBundles.getBySKU(_packageSKU);
            if (vgPack != null)
            {
                packageId = vgPack._tag;
            }
            else
            {
                packageId = _packageSKU;
            }
        }

        public JsonObject Serialize()
        {
            JsonObject _json = new JsonObject();

            // Validated and rejected entries have an empty receipt, so their JSON carries no "r"
            // and they load back with nothing left to validate.
            if (!string.IsNullOrEmpty(receipt))
            {
                _json.Add("r", receipt);
            }

            _json.Add("id", transactionId);
            _json.Add("pack", packageId);
            _json.Add("iso", isoCurrencyCode);
            _json.Add("price", localizedPrice);
            _json.Add("st", (int) status);
            return _json;
        }
    }

    protected float crudeLTV = 0f;
    public float CrudeLTV => crudeLTV;

    protected List<PurchaseData> PurchaseList = new List<PurchaseData>();

    public bool isPaying
    {
        get { return PurchaseList.FindAll(p => p.status == PurchaseStatus.Valid).Count > 0; }
    }
    
    public bool isCheating
    {
        get { return PurchaseList.FindAll(p => p.status == PurchaseStatus.NotValid).Count > 0; }
    }

    private void Awake()
    {
        Items.PlayerItems.ItemsUpdatedEventGlobal += updateSpending;
        Player.OnLoaded += (_p, _b) => { CheckOldPurchases(); };
        Player.OnSaved += _p => { CheckOldPurchases(); };
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            CheckOldPurchases();    
        }
    }

    public void RegisterPurchase(PurchaseData _product)
    {
        _product.status = PurchaseStatus.Pending;
        PurchaseList.Add(_product);
        this.CallTimeout(() => { Validate(_product); }, 1);
    }

    private async void Validate(PurchaseData _product)
    {
        // Entries with no receipt are never sent, so they stay in their current status.
        if (string.IsNullOrEmpty(_product.receipt)) return;

        var func = FirebaseFunctions.DefaultInstance.GetHttpsCallable("validate");

        string resp = await func.CallAsync(_product.receipt).ContinueWith(task => (string)(task.Result.Data));

        // This is checked again after the await because another Validate started by load, save or
        // resume may have settled this entry in the meantime; returning here keeps it from being
        // counted twice.
        if (string.IsNullOrEmpty(_product.receipt)) return;

        if (resp == "1")
        {
            OnPurchaseValidated.Execute(_product.packageId, _product.localizedPrice, _product.isoCurrencyCode);

            _product.status = PurchaseStatus.Valid;
            _product.receipt = string.Empty;

            IAP.VirtualGood vgPack = IAP.BankBundles.getByTag(_product.packageId);
            if (vgPack != null)
            {
                // Adds the offer's base price, for example 4.99, not the localized price; an
                // unknown tag adds 1.
                crudeLTV += vgPack._price;
            }
            else
            {
                crudeLTV++;
            }
        }
        else
        {
            // The receipt is kept after the first rejection so CheckOldPurchases can retry it; a
            // second rejection clears it for good.
            if (_product.status != PurchaseStatus.ReEval)
            {
                _product.status = PurchaseStatus.ReEval;
            }
            else
            {
                _product.status = PurchaseStatus.NotValid;
                _product.receipt = string.Empty;
            }
        }

        // Every outcome is saved. Awake also subscribes CheckOldPurchases to Player.OnSaved.
        Player.Save();
    }

    private void CheckOldPurchases()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) return;
        foreach (PurchaseData _pd in PurchaseList)
        {
            PurchaseData pdLocal = _pd;
            if (!string.IsNullOrEmpty(pdLocal.receipt))
            {
                Validate(pdLocal);
            }
        }
    }

    public int GetBuyCount(string _tag)
    {
        int count = 0;
        foreach (PurchaseData _pd in PurchaseList)
        {
            // Counts Valid, NotValid and ReEval entries for that package, skipping only Pending
            // ones.
            if ((_pd.status != PurchaseStatus.Pending) && (_pd.packageId == _tag))
            {
                count++;
            }
        }
        return count;
    }

    private int gemsSpent;

    private void updateSpending(Player _player, int _id, int _count, Plugins.StatisticTag _tag)
    {
        // Only changes to the bank currency for the current player are added, with the count as
        // passed.
        if(!_player.IsCurrent() || _id != ItemDatabase.instance.bankCurrency.id) return;

        gemsSpent += _count;
    }

    [SerializeField, Tooltip("Формула, определяющая процент ДНК кашалота у пользователя."),
     ExpressionArgument("L", 1, "Player level"), ExpressionArgument("S", 0, "Gems spent")]
    private Expression whaleDefiner;

    /// <summary>
    /// The expression result is multiplied by 5 for a paying player, so a value of 2 becomes 10.
    /// </summary>
    public double spendingPower => whaleDefiner.Evaluate(new Expression.Arg("L", Player.Current.level), new Expression.Arg("S", gemsSpent)) * (isPaying ? 5 : 1);

    public override JsonObject Serialize()
    {
        JsonObject json = new JsonObject();
        json.Add(NameShort, crudeLTV);
        json.Add("gem", gemsSpent);
        if (PurchaseList.Count > 0)
        {
            JsonArray pl = new JsonArray();
            foreach (PurchaseData _pd in PurchaseList)
            {
                pl.Add(_pd.Serialize());
            }
            json.Add("iaps", pl);
        }

        return json;
    }

    public override void Deserialize([CanBeNull] JsonObject _data)
    {
        if (_data == null)
        {
            return;
        }

        crudeLTV = _data.Get(NameShort, 0f);
        // Without a stored value, gems spent defaults to twice the current level, for example 20
        // at level 10.
        gemsSpent = _data.Get("gem", Player.Current.level * 2);
        if (_data.ContainsKey("iaps"))
        {
            JsonArray pl = _data.Get<JsonArray>("iaps", null);
            if (pl != null)
            {
                // The list is replaced only when "iaps" holds an array; otherwise the purchases
                // already in memory remain.
                PurchaseList.Clear();
                foreach (JsonObject _pd in pl)
                {
                    PurchaseList.Add(new PurchaseData(_pd));
                }
            }
        }
    }
}
}
