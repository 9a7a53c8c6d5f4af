using Mimenia.SDK.GUI;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;

/// <summary>
/// The window of the Facebook quests (UISuperFriendlyButton, one a quest).
/// </summary>
public class UISuperFriendly : WindowBase
{
	/// <summary>
	/// The number of the last quest done: quests up to it show as done.
	/// </summary>
	public static int QuestStage;

	public override void OnOpen()
	{
		base.OnOpen();
		foreach (var button in GetComponentsInChildren<UISuperFriendlyButton>(true))
			button.Init(DoQuest);
	}

	/// <summary>
	/// Quest 1 signs in, 2 invites the friends, 3 opens the friends' list to visit one; then it counts as done.
	/// </summary>
	private void DoQuest(int _quest)
	{
		switch (_quest)
		{
			case 1:
				SocialManager.FacebookLogin(() => Done(SocialManager.facebookLoggedIn ? 1 : 0));
				return;
			case 2:
				SocialManager.AppRequest();
				break;
			case 3:
				UIFriendsInterface.Show();
				break;
		}
		Done(_quest);
	}

	private void Done(int _quest)
	{
		QuestStage = Mathf.Max(QuestStage, _quest);
		foreach (var button in GetComponentsInChildren<UISuperFriendlyButton>(true))
			button.Init(DoQuest);
	}
}
