/*
 * Handles store purchases through Facebook canvas payments. Start registers this component as the
 * shared store instance, and Buy opens the payment dialog for a product id. HandleResult then
 * grants the item and asks the Graph API to consume the purchase token.
 */
using Mimenia.SDK.IAP;
using UnityEngine;
using Facebook.Unity;
using Random = UnityEngine.Random;
using Mimenia.SDK.Items;

/// <summary>
/// Обертка для фейсбука
/// </summary>
namespace Mimenia.SDK.IAP
{
public class IAPFBWrapper : IAPWrapper
{
    private void Start()
    {
        IAPWrapper.Instance = this;
    }

    public override void Buy(string pBundle)
    {
        string signature = AccessToken.CurrentAccessToken.UserId + ":" + (pBundle) + ":" + Time.time.ToString();
        FB.Canvas.PayWithProductId(pBundle, "purchaseiap", null, null, HandleResult);
    }

    void HandleResult(IResult result)
    {
        if (result == null)
        {
            Debug.Log("Null Response");
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("FB result : " + result.Error);
        }
        else
        {
            string product = result.ResultDictionary["product_id"].ToString();
            string paymentId = result.ResultDictionary["purchase_token"].ToString();

            // The item is granted before the consume request is sent, using the product id from
            // the payment result.
            PlayerItems.purchase(product);
            
            string url = string.Format("/{0}/consume?access_token={1}", paymentId, AccessToken.CurrentAccessToken.TokenString);
            FB.API(url, HttpMethod.POST, null);
        }
    }
}
}
