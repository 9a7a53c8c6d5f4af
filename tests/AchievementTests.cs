using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.GameStart;

namespace Tests
{
	/// <summary>
	/// The scene's achievements: counted from the game's events, shown from the hall of fame's bubble once the player
	/// has their level, and each reward paid once.
	/// </summary>
	[Collection("Engine")]
	public class AchievementTests : IDisposable
	{
		public AchievementTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		private static void Frames(int _count)
		{
			for (int i = 0; i < _count; i++)
				Engine.Step(0.02f);
		}

		[Fact]
		public void TheHallOfFamesBubbleOpensTheAchievementsAndAFinishedOnePaysOnce()
		{
			Player player = GameStart.Scene(20);
			AchievementManager achievements = player.Achievements;
			// Experience up to the level that shows achievements; the level rewards' coins finish "Treasurer".
			while (player.level < achievements.appearLevel)
			{
				player.Items.AddItem(ItemDatabase.instance.expId, 1000);
				Frames(2);
			}
			GUIManager.Instance.CloseAllWindows(true);
			Engine.Run(3, 0.1f);
			Achievement treasurer = achievements.Achivements.Single(a => a.name == "achievement_coins");
			Assert.True(treasurer.done);

			// The bubble over the hall of fame waits for its tap and opens the window; its lines come one by one.
			var hall = player.Entities.GetEntities(e => e.EntityData.name == "hall_of_fame").Single();
			IconBubble bubble = hall.ViewObject.BubbleNode.GetComponentInChildren<IconBubble>();
			Tap(bubble.transform.position);
			var window = GUIManager.Instance.GetWindow<UIAchievementInterface>();
			Assert.True(window.IsOpened);
			Frames(50);
			Assert.Equal(2, window.GetComponentsInChildren<AchievementLine>().Length);
			Assert.Equal("0/3", window.transform.Find("doneCount").GetComponent<Text>().text);

			// Its reward: 5 gems, once; the button goes and a second take pays nothing.
			AchievementLine line = window.GetComponentsInChildren<AchievementLine>().Single(l => l.transform.Find("achievementTitle").GetComponent<Text>().text == "Treasurer");
			Button take = line.transform.Find("takeRewardButton").GetComponent<Button>();
			int gems = player.Items.ItemCount(ItemDatabase.instance.bankCurrencyId);
			take.OnPointerClick(new PointerEventData(null));
			Assert.Equal(gems + 5, player.Items.ItemCount(ItemDatabase.instance.bankCurrencyId));
			Assert.True(treasurer.RewardDone);
			Assert.False(take.gameObject.activeSelf);
			take.OnPointerClick(new PointerEventData(null));
			treasurer.GetReward();
			Assert.Equal(gems + 5, player.Items.ItemCount(ItemDatabase.instance.bankCurrencyId));

			// Closed and opened again without a scroll, its lines show.
			Click(window, "closeButton");
			Frames(1);
			GUIManager.Instance.OpenWindow<UIAchievementInterface>();
			Frames(50);
			Assert.All(window.GetComponentsInChildren<AchievementLine>(), l => Assert.True(l.Active));
		}
	}
}
