using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the new level and the reward that came with it, once no other window is open, when
/// PlayerExperience raises the player's level.
/// </summary>
public class UILevelUpInterface : WindowBase
{
	[SerializeField] private Text levelText;
	[SerializeField] private GUIList rewards;
	[SerializeField] private Button okButton;

	protected override void Awake()
	{
		base.Awake();
		okButton.onClick.AddListener(() => Close());
		PlayerExperience.LevelUpEvent += OnLevelUp;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		PlayerExperience.LevelUpEvent -= OnLevelUp;
	}

	private void OnLevelUp()
	{
		GUIManager.Instance.OpenWindowQueued<UILevelUpInterface>();
	}

	/// <summary>
	/// The reward of reaching level n is the entry n - 1 of the levels' table (PlayerExperience.check).
	/// </summary>
	public override void OnOpen()
	{
		int level = Player.Current.level;
		levelText.text = level.ToString();
		rewards.Clear();
		var levels = PlayerExperience.instance.levels;
		if (level - 1 < levels.Length)
		{
			var reward = levels[level - 1].reward;
			for (int i = 0; i < reward.Count; i++)
				((ItemPrefab)rewards.getElement(i)).Init(reward[i].id, ((int)reward[i].Count).ToString());
		}
	}
}
