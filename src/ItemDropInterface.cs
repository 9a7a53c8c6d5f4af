/*
 * Shows a popup with the icon of a dropped item, one queued item at a time. Show queues an item id
 * and asks the GUI manager to open the window. Open displays the head of the queue. The window
 * closes on a click, on a camera pre-click, or after time seconds. On close, the drop action plays
 * resource particles for the head item, removes it, and calls Show again if more remain. When the
 * player has paid, the queue and the pending action are discarded instead.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Mimenia.SDK.Items;

public class ItemDropInterface : WindowBase, IPointerClickHandler
{
	[SerializeField]
	Image itemImage;
	public static ItemDropInterface instance;

	System.Action drop;
	public float time = 3f;

	List<Item> queue = new List<Item>();

	public void Show(int id, int count, bool isNew = true)
	{
		if (Payment.DidPaid)
		{
			drop = null;
			queue.Clear();
			return;
		}

		// Ids are deduplicated only for new calls, and a repeated id keeps the first count, which
		// is not summed. Re-shows from the drop action skip this step.
		if (isNew)
		{
			bool existsQueued = false;
			foreach (var queued in queue)
			{
				if (queued.id == id)
				{
					existsQueued = true;
				}
			}

			if (!existsQueued)
				queue.Add(new Item(id, count));
		}

		drop = () =>
		{
			if(queue.Count == 0)
				return;
            // The count is read before the particles, so the HUD gets the pre-drop amount as a
            // starting value.
            var old = Player.Current.Items.ItemCount(queue[0].id);
            HUD.instance.SetupResourceParticles(queue[0].id, Vector3.zero, (int)queue[0].Count, old);
			queue.Remove(queue[0]);
			if(queue.Count >= 1)
				Show(queue[0].id, (int)queue[0].Count, false);
		};

		GUIManager.Instance.OpenWindowQueued<ItemDropInterface>();
	}

	public override bool Open(Mimenia.SDK.Entities.EntityBase _entity)
	{
		// The window refuses to open with an empty queue, returning false, which keeps it closed
		// after the queue has been cleared.
		if (queue.Count > 0)
		{
			itemImage.sprite = queue[0].Data.icon;
			return base.Open(_entity);
		}
		return false;		
	}

	public override void OnOpen()
	{
		GUIVignette.Show(5f);
		GameCamera.instance.preClick += OnPreClick;

		StartCoroutine(Wait());
	}

	public override void OnClose()
	{
		GUIVignette.Hide(5f);
		GameCamera.instance.preClick -= OnPreClick;

		drop.Execute();
	}

	void OnPreClick()
	{
		// Stops the auto-close timer so Close is not triggered a second time by Wait.
		StopAllCoroutines();
		Close();
	}

	protected override void Awake()
	{
		instance = this;		
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		Close();
	}

	public IEnumerator Wait()
	{
		yield return new WaitForSeconds(time);
		Close();
	}
}
