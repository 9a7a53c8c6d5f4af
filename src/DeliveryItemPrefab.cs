/*
 * Shows one delivery requirement. Its mark is on when the current player holds at least the
 * required count, and clicking its image opens a hint window for that item.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class DeliveryItemPrefab : ItemPrefab {
    public GameObject Mark;

    [SerializeField]
    protected Button ImageButton;


    private Item Item;

    private void Awake() {
        if (ImageButton == null) {
            Debug.LogWarning("нет кнопки " + gameObject.name);
            return;
        }

        // The lambda reads the Item field at click time, so it shows the item from the latest
        // Init, or null before any Init.
        ImageButton.onClick.AddListener(() => { GUIManager.Instance.GetWindow<UIItemHInt>().Init(Item); });
    }

    public override void Init(Item _item) {
        Item = _item;
        int need = (int) _item.Count;
        int have = Player.Current.Items.ItemCount(_item.id);
        Mark.SetActive(have >= need);
        base.Init(_item);
    }
}
