/*
 * Fills a list entry with an icon looked up by id. The entry is either flagged as new, with the
 * new badge shown and the count hidden, or shows a "+count" label with the badge hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewItemsPrefab : MonoBehaviour
{
    #region Inspector Variables

    [SerializeField] private Image itemImage;
    [SerializeField] private Image newImage;
    [SerializeField] private Text countText;

    #endregion

    #region Public Functions

    /// <summary>
    /// Init as new item
    /// </summary>
    /// <param name="_id">Item id</param>
    public void InitItem(int _id)
    {
        newImage.enabled = true;
        countText.enabled = false;
        // Item icons come from ItemDatabase, while InitEntity and Init read EntityDatabase with
        // the same id.
        itemImage.sprite = ItemDatabase.instance[_id].icon;
    }

    public void InitEntity(int _id)
    {
        newImage.enabled = true;
        countText.enabled = false;
        itemImage.sprite = EntityDatabase.instance[_id].icon;
    }

    /// <summary>
    /// Init as entity
    /// </summary>
    /// <param name="_id">Entity id</param>
    /// <param name="_count">Count</param>
    public void Init(int _id, int _count)
    {
        newImage.enabled = false;
        countText.enabled = true;
        itemImage.sprite = EntityDatabase.instance[_id].icon;
        // A count of 3 shows "+3".
        countText.text = "+" + _count;
    }

    #endregion
}
