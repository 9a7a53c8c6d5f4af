using System;
using System.Collections;
using Mimenia.SDK;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main interface over the map (HUD): a canvas with the counters of the player's items
/// (UIItemCountSlider). Resources that come to the player fly to their counter as particles.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class HUD : MonoBehaviour
{
	public static HUD instance;

	/// <summary>
	/// The camera that draws the HUD canvas; none when the canvas lies over the screen.
	/// </summary>
	public static Camera Camera => instance.canvas.worldCamera;

	[SerializeField] private AttractedParticles particlesPrefab;
	[SerializeField] private Mimenia.SDK.GUI.DropText dropTextPrefab;

	/// <summary>
	/// The buttons of the windows that nothing else opens (the scene wires them); the shop
	/// (ShopButton) and quest (UiActiveQuestButton) buttons stand beside them.
	/// </summary>
	[SerializeField] private Button friendsButton, settingsButton, storageButton, bankButton, rouletteButton;

	/// <summary>
	/// Back to the player's own town, shown while visiting a friend.
	/// </summary>
	[SerializeField] private Button homeButton;

	/// <summary>
	/// Shown while a map object is dragged: put it down, take it back, store or sell it.
	/// </summary>
	[SerializeField] private GameObject dragPanel;
	[SerializeField] private Button confirmDragButton, cancelDragButton, storeButton, sellButton;

	private Canvas canvas;
	private PrefabPool particles;

	public Canvas myCanvas => canvas;

	/// <summary>
	/// The counter of the player's experience.
	/// </summary>
	public UIItemCountSlider expSlider => Array.Find(GetComponentsInChildren<UIItemCountSlider>(true), c => c.ItemId == ItemDatabase.instance.expId);

	private void Awake()
	{
		instance = this;
		canvas = GetComponent<Canvas>();
		Mimenia.SDK.Items.PlayerItems.ItemUpdatedEventEndGlobal += OnItemUpdated;
	}

	private void OnDestroy()
	{
		Mimenia.SDK.Items.PlayerItems.ItemUpdatedEventEndGlobal -= OnItemUpdated;
	}

	/// <summary>
	/// What the current player gains from an object flies to its counter, with the count over the object; an
	/// item without a counter of its own shows in the item drop window first when it is gained the first time.
	/// </summary>
	private void OnItemUpdated(Mimenia.SDK.Player _player, int _id, int _count, GameObject _object, Mimenia.SDK.Items.DisplayType _type, bool _isFirstTime)
	{
		if (_player != Mimenia.SDK.Player.Current || _count <= 0 || _object == null
			|| _type == Mimenia.SDK.Items.DisplayType.Hidden || _type == Mimenia.SDK.Items.DisplayType.DoNotShow)
			return;
		var text = Mimenia.SDK.GUI.DropText.Instantiate(dropTextPrefab);
		text.transform.SetParent(transform, false);
		text.gameObject.SetActive(true);
		text.Initialize("+" + _count, _object);
		StartCoroutine(Remove(text));
		if (_isFirstTime && Array.Find(GetComponentsInChildren<UIItemCountSlider>(true), c => c.ItemId == _id) == null)
		{
			ItemDropInterface.instance.Show(_id, _count);
			return;
		}
		Vector3 from = _object.layer == (int)LayerIndex.UI ? transform.InverseTransformPoint(_object.transform.position) : Vector3.zero;
		if (_object.layer != (int)LayerIndex.UI)
		{
			Vector2 local;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform,
				GameCamera.CameraActive.WorldToScreenPoint(_object.transform.position), Camera, out local);
			from = local;
		}
		SetupResourceParticles(_id, from, _count, Mimenia.SDK.Player.Current.Items.ItemCount(_id) - _count);
	}

	/// <summary>
	/// The count shown over an object goes back to its pool after a second.
	/// </summary>
	private IEnumerator Remove(Mimenia.SDK.GUI.DropText _text)
	{
		yield return new WaitForSeconds(1f);
		_text.Destroy();
	}

	private void Update()
	{
		homeButton.gameObject.SetActive(Players.ActiveOrLoading != null && !Players.ActiveOrLoading.IsCurrent());
		dragPanel.SetActive(Map.instance != null && Map.instance.currentMode == Map.MapControlMode.Drag);
		// A building that is being placed, not bought yet, is neither sold nor stored.
		bool placing = dragPanel.activeSelf && Map.instance.CurrenltyDragged != null && Map.instance.CurrenltyDragged.data != null
			&& Map.instance.CurrenltyDragged.data.Entity.IsTemporary;
		storeButton.gameObject.SetActive(!placing);
		sellButton.gameObject.SetActive(!placing);
	}

	/// <summary>
	/// Sends _count of the item as particles from _from (a point in the HUD's space) to
	/// the item's counter, or to the storage's button when no counter shows it. The counter shows _oldCount
	/// until the particles arrive, then runs to the player's count.
	/// </summary>
	public void SetupResourceParticles(int _id, Vector3 _from, int _count, int _oldCount)
	{
		var counter = Array.Find(GetComponentsInChildren<UIItemCountSlider>(true), c => c.ItemId == _id);
		AttractedParticles.EventHandler run = null;
		if (counter != null)
		{
			counter.Hold(_oldCount);
			run = counter.Run;
		}

		if (particles == null)
			PoolManager.Pools.Create("HUD").CreatePrefabPool(particles = new PrefabPool(particlesPrefab.transform));
		// The particles fly in front of the map camera, where AttractedParticles pulls them.
		Vector2 screen = RectTransformUtility.WorldToScreenPoint(Camera, transform.TransformPoint(_from));
		var effect = particles.SpawnInstance(GameCamera.CameraActive.ScreenPointToRay(screen).GetPoint(100), Quaternion.identity);
		effect.GetComponent<AttractedParticles>().Set(counter != null ? counter.transform : storageButton.transform, default(Vector3), _count, run, run);
	}

	/// <summary>
	/// Ends the drag of the map object a frame after the window that asked closed; with _deselect the
	/// object stays on the map and loses its selection.
	/// </summary>
	public IEnumerator ResetObject(bool _deselect)
	{
		yield return null;
		MapObject dragged = Map.instance.CurrenltyDragged;
		Map.instance.currentMode = Map.MapControlMode.Normal;
		if (_deselect && dragged != null)
			dragged.Deselect();
	}
}
