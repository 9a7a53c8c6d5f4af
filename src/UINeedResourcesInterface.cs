/*
 * Shows the items a purchase needs with a gem price and reports whether the player accepted. Set
 * wraps the accept callback so that OK marks acceptance, calls it and closes. Closing runs
 * OnThisClosedMethod, which calls the decline callback only when OK was not pressed. Null items
 * close the window at once.
 */
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine.UI;

using Mimenia.SDK.Plugins;



using Payment = Mimenia.SDK.Payment;
public class UINeedResourcesInterface : UINeedItem
{
    [SerializeField] private Text priceText;
    [SerializeField] private GridLayoutGroup grid;

    private bool _isAccepted = false;
    private Payment.EventHandler _onPayDeclined;
    private Payment.EventHandler _onPayAccepted;
    public override void OkButtonClick()
    {

        if (_onPayAccepted != null)
        _onPayAccepted();

    }

    protected override void Awake()
    {
        closeButton.onClick.AddListener(delegate ()
        {
            Close();
        });
        onThisClosed += OnThisClosedMethod;
    }

    private void OnThisClosedMethod()
    {
        if(!_isAccepted && _onPayDeclined!= null)
            _onPayDeclined();
    }

    public void Set(List<Item> items, int gems, StatisticTag pStatisticTag, Payment.EventHandler onPayAccepted, Payment.EventHandler onPayDeclined, bool _showOwned = true)
    {

        // Reset on each Set so an earlier acceptance does not suppress this call's decline
        // callback.
        _isAccepted = false;
        _onPayDeclined = onPayDeclined;
        _onPayAccepted = delegate ()
        {
            _isAccepted = true;

            if(onPayAccepted!=null)
            onPayAccepted();
            Close();
        };
        statisticsTag = pStatisticTag;
        if (items == null)
        {
            // With null items nothing is listed and the window closes right away.
            Close();
            return;
        }

        SetItems(items, _showOwned);
        SetCellSize(items.Count);




        priceText.text = gems.ToString();
        // Without a gem price (goods that are not for sale) only what is missing shows.
        okButton.gameObject.SetActive(gems >= 0);
        priceText.gameObject.SetActive(gems >= 0);

    }

    private void SetCellSize(int count)
    {
        // Four or fewer cells keep the grid's own size; with 8 items each cell becomes 440 / 8 =
        // 55 wide and 75 tall.
        if(count > 4)
        {
            float sizeX = 440f / count;
            float sizeY = sizeX +20;
            grid.cellSize = new Vector2(sizeX, sizeY);
        }
    }
}
