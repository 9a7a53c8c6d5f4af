using Mimenia.SDK;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A recipe cell of the producer's window: the product's icon, its time, its ingredients (TaskBubble cells).
/// A tap starts the job at the window's producer; a drag carries the recipe to a producer on the map.
/// </summary>
public class RecipePrefab : GUIItem, IBeginDragHandler
{
	[SerializeField] private Image icon;
	[SerializeField] private Text timeText;
	[SerializeField] private GUIList ingredients;
	[SerializeField] private Button button;

	private ItemCraftData recipe;
	private UIProduceInterface owner;

	public void Init(ItemCraftData _recipe, UIProduceInterface _owner, bool _unlocked)
	{
		recipe = _recipe;
		owner = _owner;
		icon.sprite = _recipe.Item.Data.icon;
		timeText.text = Clocks.SecToTime(_recipe.Time);
		ingredients.Clear();
		for (int i = 0; i < _recipe.Components.Count; i++)
			((TaskBubble)ingredients.getElement(i)).Init(_recipe.Components[i]);
		button.interactable = _unlocked;
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => owner.OnRecipeTap(recipe));
	}

	public void OnBeginDrag(PointerEventData _eventData)
	{
		owner.OnRecipeDrag(recipe, _eventData);
	}
}
