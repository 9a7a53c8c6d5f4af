using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows bubble groups over an entity's bubble node: one group per node and key, the group's
/// bubbles parented under it, side by side. A group stays until it is hidden; an icon shown for a time hides
/// itself when it runs out.
/// </summary>
public static class Bubbles {
	private static readonly Dictionary<Transform, Dictionary<string, BubbleGroup>> groups = new Dictionary<Transform, Dictionary<string, BubbleGroup>>();

	private static Transform shine;

	public static Bubble BPrefab(GameObject _prefab) {
		return Object.Instantiate(_prefab).GetComponent<Bubble>();
	}

	/// <summary>
	/// An icon bubble built in place, for callers that have no prefab of their own.
	/// </summary>
	public static Bubble BCustom(Sprite _icon) {
		return Icon(_icon, null);
	}

	/// <summary>
	/// An icon bubble as the scene's parts build it, with a collider on the clickable layer so that a tap on the map
	/// reaches it.
	/// </summary>
	private static IconBubble Icon(Sprite _icon, System.Action _onClick) {
		IconBubble bubble = Mimenia.SDK.GUI.SceneParts.Build<IconBubble>();
		bubble.gameObject.AddComponent<BoxCollider>();
		bubble.gameObject.layer = LayersManager.clickableLayer;
		bubble.Set(_icon, _onClick);
		return bubble;
	}

	/// <summary>
	/// The smile shown over a customer who was sold its goods (sprite "Icons/smile").
	/// </summary>
	public static Bubble BSmile() {
		return BCustom(Resources.Load<Sprite>("Icons/smile"));
	}

	/// <summary>
	/// A drop waiting at a producer: its item's icon.
	/// </summary>
	public static Bubble BDrop(Sprite _icon) {
		return BCustom(_icon);
	}

	/// <summary>
	/// The "zzz" shown over an idle producer (sprite "Icons/zzz").
	/// </summary>
	public static Bubble BZzz() {
		return BCustom(Resources.Load<Sprite>("Icons/zzz"));
	}

	/// <summary>
	/// A recipe component with its count ("-count"), from the prefab "Bubbles/ItemBubble" (built as the scene's
	/// parts where no prefab ships).
	/// </summary>
	public static Bubble BItem(int _count, Sprite _icon) {
		GameObject prefab = Resources.Load<GameObject>("Bubbles/ItemBubble");
		ItemBubble bubble = prefab != null ? (ItemBubble)BPrefab(prefab) : Mimenia.SDK.GUI.SceneParts.Build<ItemBubble>();
		bubble.SetReciept(_count, _icon);
		return bubble;
	}

	/// <summary>
	/// The hint over a producer that is moved: its product's count with its bonus (HouseHintBubble).
	/// </summary>
	public static Bubble BHouseHint(EntityView _view) {
		HouseHintBubble bubble = Mimenia.SDK.GUI.SceneParts.Build<HouseHintBubble>();
		bubble.Set(_view);
		return bubble;
	}

	/// <summary>
	/// The behaviour on a bubble node that runs its timers (added on first use).
	/// </summary>
	public static MonoBehaviour GetBubbleNodeMono(Transform _node) {
		BubbleNodeMono mono = _node.GetComponent<BubbleNodeMono>();
		return mono != null ? mono : _node.gameObject.AddComponent<BubbleNodeMono>();
	}

	/// <summary>
	/// Stops the timers running on a bubble node.
	/// </summary>
	public static void StopNodeRoutines(Transform _node) {
		GetBubbleNodeMono(_node).StopAllCoroutines();
	}

	/// <summary>
	/// The shine shown behind a bubble; callers instantiate it.
	/// </summary>
	public static Transform GetShine() {
		if (shine == null) {
			shine = new GameObject("shine").transform;
		}
		return shine;
	}

	/// <summary>
	/// The child named "BubbleNode" of an entity's view, or the view itself when it has none.
	/// </summary>
	public static Transform GetBubbleNode(Transform _view) {
		GameObject node = _view.gameObject.FindChildGameObject("BubbleNode");
		return node != null ? node.transform : _view;
	}

	/// <summary>
	/// One icon bubble at _node (key "icon"); a tap on it runs _onClick.
	/// </summary>
	public static BubbleGroup ShowIcon(Transform _node, Sprite _icon, System.Action _onClick) {
		return ShowCustom(_node, "icon", 0, Icon(_icon, _onClick));
	}

	/// <summary>
	/// One icon bubble at _node (key "icon") that hides itself after _time seconds.
	/// </summary>
	public static BubbleGroup ShowIcon(Transform _node, Sprite _icon, float _time) {
		BubbleGroup group = ShowCustom(_node, "icon", Icon(_icon, null));
		// It stays in the lookup until it is gone.
		if (group != null && _time > 0) {
			Object.Destroy(group.gameObject, _time);
		}
		return group;
	}

	/// <summary>
	/// The group shown at _node under _key, or null; a group whose lifetime ran out leaves the lookup here.
	/// </summary>
	public static BubbleGroup Get(Transform _node, string _key) {
		Dictionary<string, BubbleGroup> shown;
		BubbleGroup group;
		if (_node == null || !groups.TryGetValue(_node, out shown) || !shown.TryGetValue(_key, out group)) {
			return null;
		}
		if (group == null) {
			shown.Remove(_key);
		}
		return group;
	}

	public static BubbleGroup ShowCustom(Transform _node, params Bubble[] _bubbles) {
		return ShowCustom(_node, string.Empty, 0, _bubbles);
	}

	public static BubbleGroup ShowCustom(Transform _node, string _key, params Bubble[] _bubbles) {
		return ShowCustom(_node, _key, 0, _bubbles);
	}

	public static BubbleGroup ShowCustom(Transform _node, float _spacing, params Bubble[] _bubbles) {
		return ShowCustom(_node, string.Empty, _spacing, _bubbles);
	}

	/// <summary>
	/// Replaces the group shown at _node under _key: its bubbles stand in a row across the node, _spacing apart.
	/// </summary>
	public static BubbleGroup ShowCustom(Transform _node, string _key, float _spacing, params Bubble[] _bubbles) {
		// With no node (an entity without a view) nothing shows.
		if (_node == null) {
			foreach (Bubble bubble in _bubbles) {
				Object.Destroy(bubble.gameObject);
			}
			return null;
		}
		Hide(_node, _key);
		BubbleGroup group = new GameObject("bubbles_" + _key).AddComponent<BubbleGroup>();
		group.transform.SetParent(_node, false);
		group.bubbles = _bubbles;
		for (int i = 0; i < _bubbles.Length; i++) {
			_bubbles[i].Owner = group;
			_bubbles[i].transform.SetParent(group.transform, false);
			_bubbles[i].transform.localPosition += Vector3.right * ((i - (_bubbles.Length - 1) / 2f) * _spacing);
		}
		Dictionary<string, BubbleGroup> shown;
		if (!groups.TryGetValue(_node, out shown)) {
			groups[_node] = shown = new Dictionary<string, BubbleGroup>();
		}
		shown[_key] = group;
		return group;
	}

	public static void Hide(Transform _node, string _key = "", float _time = 0) {
		BubbleGroup group = Get(_node, _key);
		if (group != null) {
			Hide(group, _time);
		}
	}

	/// <summary>
	/// Takes the group off its node at once and destroys it after _time seconds.
	/// </summary>
	public static void Hide(BubbleGroup _group, float _time = 0) {
		if (_group == null) {
			return;
		}
		foreach (Dictionary<string, BubbleGroup> shown in groups.Values) {
			foreach (KeyValuePair<string, BubbleGroup> pair in shown) {
				if (pair.Value == _group) {
					shown.Remove(pair.Key);
					break;
				}
			}
		}
		Object.Destroy(_group.gameObject, _time);
	}

	/// <summary>
	/// Hides every group shown at _node; _animated false destroys them at once.
	/// </summary>
	public static void HideAll(Transform _node, bool _animated) {
		Dictionary<string, BubbleGroup> shown;
		if (_node == null || !groups.TryGetValue(_node, out shown)) {
			return;
		}
		foreach (KeyValuePair<string, BubbleGroup> pair in new List<KeyValuePair<string, BubbleGroup>>(shown)) {
			if (pair.Value == null) {
				shown.Remove(pair.Key);
			} else {
				Hide(pair.Value, _animated ? 0.3f : 0f);
			}
		}
	}
}
