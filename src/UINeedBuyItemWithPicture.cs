/*
 * Extends the buy-items window with a picture, title and description. After the base class fills
 * the item list, SetItems shows the serialized sprite, or hides the image's grandparent when none
 * is set. It then fills any title and description texts present from locale keys that subclasses
 * supply by overriding the two key methods.
 */
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine.UI;

using Mimenia.SDK;


public class UINeedBuyItemWithPicture : UINeedBuyItem
{
    [SerializeField]
    protected Image image;

    [SerializeField]
    protected Sprite sprite;

    [SerializeField] protected Text titleText;
    [SerializeField] protected Text descriptionText;
    
    public override void SetItems(IList<Item> items, bool _showOwned = true)
    {
        base.SetItems(items, _showOwned);

        SetCurrentTitleAndImage();
    }

    private void SetCurrentTitleAndImage()
    {
        if (sprite != null)
        {
            image.sprite = sprite;   
        }
        else
        {
            // Hides the whole object two levels above the image, not just the image.
            image.transform.parent.parent.gameObject.SetActive(false);   
        }


        if (titleText != null)
        {
            titleText.text = Language.Get(LocaleKeyTitle());
        }
        
        if (descriptionText != null)
        {
            descriptionText.text = Language.Get(LocaleKeyDescription());
        }
    }

    /// <summary>
    /// The base returns an empty key; subclasses with a title text override it.
    /// </summary>
    protected virtual string LocaleKeyTitle()
    {
        return string.Empty;
    }

    protected virtual string LocaleKeyDescription()
    {
        return string.Empty;
    }
}
