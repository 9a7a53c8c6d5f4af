using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A friend's cell in the friends window: the friend's name and a button that visits the friend's town.
/// </summary>
public class FriendsIcon : GUIItem
{
	[SerializeField] private Text nameText;
	[SerializeField] private Button visitButton;

	private SocialManager.SocialData friend;

	private void Awake()
	{
		visitButton.onClick.AddListener(() => Players.LoadFriend(friend));
	}

	public void Init(SocialManager.SocialData _friend)
	{
		friend = _friend;
		nameText.text = _friend.name;
	}
}
