/*
 * Holds several game UI components. Two UITweener subclasses drive an object's local scale through
 * a list of stages, and one of them loops until Stop is called. The storage panel lists stored
 * buildings and hands a chosen one to the map as a dragged object, with a callback that puts it
 * back into storage. A scene helper switches named scene objects on and off. The achievements
 * window fills a pooled list with achievement lines over a short animation, and claiming a reward
 * on any line makes the window rebuild every line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Loops a scale tween through Stages until Stop switches it to a single run.
/// </summary>
public class TweenScaleDisney : UITweener
{
	/// <summary>
	/// Target scales in play order, already multiplied by the base scale in Begin; OnUpdate indexes
	/// it, so it needs at least one entry.
	/// </summary>
	public Vector3[] Stages;

	private Transform mTrans;

	/// <summary>
	/// Filled from the component's own transform on first use, then reused.
	/// </summary>
	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
			{
				mTrans = base.transform;
			}
			return mTrans;
		}
	}

	public Vector3 value
	{
		get
		{
			return cachedTransform.localScale;
		}
		set
		{
			cachedTransform.localScale = value;
		}
	}

	/// <summary>
	/// Splits the 0..1 factor into equal segments between stages; with 3 stages and factor 0.75,
	/// stage = floor(1.5) = 1, nextStage = 2 and the segment fraction is 0.5, so the scale is
	/// halfway between Stages[1] and Stages[2].
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		factor = Mathf.Clamp01(factor);
		int stage = Mathf.FloorToInt(factor * (Stages.Length - 1));
		int nextStage = Math.Min(stage + 1, Stages.Length - 1);
		// At factor 1 this gives 0 while stage and nextStage are both the last index, so the final
		// stage is shown exactly.
		factor = factor * (Stages.Length - 1) % 1f;
		// The interpolated stage is multiplied componentwise by what Sign() returns for the
		// current scale before being written back.
		value = Vector3.Scale(Vector3.Lerp(Stages[stage], Stages[nextStage], factor), cachedTransform.localScale.Sign());
	}

	/// <summary>
	/// Does nothing when no scales are given; otherwise each stage is scale[i] multiplied
	/// componentwise by baseScale, e.g. (2,2,1) with base (0.5,0.5,1) gives (1,1,1).
	/// </summary>
	public static void Begin(GameObject go, float duration, Vector3 baseScale, params Vector3[] scale)
	{
		if (scale.Length != 0)
		{
			TweenScaleDisney tweenScaleDisney = UITweener.Begin<TweenScaleDisney>(go, duration);
			Vector3[] stages = (tweenScaleDisney.Stages = new Vector3[scale.Length]);
			stages[0] = Vector3.Scale(scale[0], baseScale);
			// Fills the other stages from the end back; the order does not change the result.
			for (int i = scale.Length - 1; i >= 1; i--)
			{
				stages[i] = Vector3.Scale(scale[i], baseScale);
			}
			tweenScaleDisney.style = UITweener.Style.Loop;
			// A zero or negative duration jumps straight to the final stage and disables the
			// tween.
			if (duration <= 0f)
			{
				tweenScaleDisney.Sample(1f, true);
				tweenScaleDisney.enabled = false;
			}
		}
	}

	/// <summary>
	/// Does not remove or disable the tween; switching to Once lets the current run finish instead
	/// of looping again.
	/// </summary>
	public static void Stop(GameObject go)
	{
		TweenScaleDisney tween = go.GetComponent<TweenScaleDisney>();
		if (tween != null)
		{
			tween.style = UITweener.Style.Once;
		}
	}
}

/// <summary>
/// Same staged scaling as TweenScaleDisney, but it keeps the style UITweener.Begin leaves and
/// returns the tween, or null when no scales are given.
/// </summary>
public class TweenScaleMulti : UITweener
{
	public Vector3[] Stages;

	private Transform mTrans;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
			{
				mTrans = base.transform;
			}
			return mTrans;
		}
	}

	public Vector3 value
	{
		get
		{
			return cachedTransform.localScale;
		}
		set
		{
			cachedTransform.localScale = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		factor = Mathf.Clamp01(factor);
		int stage = Mathf.FloorToInt(factor * (Stages.Length - 1));
		int nextStage = Math.Min(stage + 1, Stages.Length - 1);
		factor = factor * (Stages.Length - 1) % 1f;
		value = Vector3.Scale(Vector3.Lerp(Stages[stage], Stages[nextStage], factor), cachedTransform.localScale.Sign());
	}

	public static TweenScaleMulti Begin(GameObject go, float duration, Vector3 baseScale, params Vector3[] scale)
	{
		if (scale.Length != 0)
		{
			TweenScaleMulti tweenScaleMulti = UITweener.Begin<TweenScaleMulti>(go, duration);
			Vector3[] stages = (tweenScaleMulti.Stages = new Vector3[scale.Length]);
			stages[0] = Vector3.Scale(scale[0], baseScale);
			for (int i = scale.Length - 1; i >= 1; i--)
			{
				stages[i] = Vector3.Scale(scale[i], baseScale);
			}
			if (duration <= 0f)
			{
				tweenScaleMulti.Sample(1f, true);
				tweenScaleMulti.enabled = false;
			}
			return tweenScaleMulti;
		}
		return null;
	}
}

/// <summary>
/// The storage: a cell for each building that the player put away; a tap on one takes it out onto the
/// map, where it follows the pointer until it is put down (taken back, it goes to storage again).
/// </summary>
public class StoragePanel : WindowBase
{
	[SerializeField]
	private StorageProgressBar progressBar;

	[SerializeField]
	private GUIList buildings;

	/// <summary>
	/// Rebuilds one list element per stored entity, in the order GetStored returns them, so an
	/// element's index matches the storage index TakeOut uses.
	/// </summary>
	public override void OnOpen()
	{
		buildings.Clear();
		List<EntityData> stored = Player.Current.Entities.GetStored();
		for (int i = 0; i < stored.Count; i++)
		{
			// Copies the loop counter so each callback keeps its own index rather than sharing the
			// variable that ends at stored.Count.
			int index = i;
			((StoredBuildingPrefab)buildings.getElement(i)).Init(stored[i], () => TakeOut(index));
		}
		base.OnOpen();
	}

	private void TakeOut(int _index)
	{
		// Closes the panel, then places the stored entity at the navigation coordinate under the
		// screen centre; (width, height) * 0.5 is the centre pixel, e.g. (960, 540) on 1920x1080.
		Close();
		EntitiesController entities = Player.Current.Entities;
		EntityBase entity = entities.TakeFromStorage(_index, GameCamera.instance.ScreenPointToNavCoord(new Vector2(Screen.width, Screen.height) * 0.5f));
		Clocks.Coroutine(Place(entity, entities));
	}

	/// <summary>
	/// Once its view stands on the map, the building follows the pointer.
	/// </summary>
	private static IEnumerator Place(EntityBase _entity, EntitiesController _entities)
	{
		// Waits one frame per pass until the entity's view object exists.
		while (_entity != null && _entity.ViewObject == null)
			yield return null;
		if (_entity != null)
			_entity.GetViewComponent<MapObject>().StartDrag(null, () => _entities.AddEntityInStorage(_entity));
	}
}

public class WaterConfig : MonoBehaviour
{
	public GameObject waterObj;

	public GameObject riversObj;

	public GameObject stoneObj;

	public GameObject lightObj;

	/// <summary>
	/// GameObject.Find only returns active objects, so each named object must be active when Start
	/// runs or its field stays null.
	/// </summary>
	private void Start()
	{
		waterObj = GameObject.Find("Water");
		riversObj = GameObject.Find("Rivers");
		stoneObj = GameObject.Find("map_newRock4_1_kuskami3_2_export");
		lightObj = GameObject.Find("Directional light");
	}

	private void Update()
	{
	}

	/// <summary>
	/// Each Check method flips one object's active state and needs Start to have found that object.
	/// </summary>
	public void CheckWater()
	{
		if (waterObj.activeSelf)
		{
			waterObj.SetActive(false);
		}
		else
		{
			waterObj.SetActive(true);
		}
	}

	public void CheckRivers()
	{
		if (riversObj.activeSelf)
		{
			riversObj.SetActive(false);
		}
		else
		{
			riversObj.SetActive(true);
		}
	}

	public void CheckStone()
	{
		if (stoneObj.activeSelf)
		{
			stoneObj.SetActive(false);
		}
		else
		{
			stoneObj.SetActive(true);
		}
	}

	public void CheckLight()
	{
		if (lightObj.activeSelf)
		{
			lightObj.SetActive(false);
		}
		else
		{
			lightObj.SetActive(true);
		}
	}
}

public class AchievementLine : GUIItem
{
	[SerializeField]
	private GameObject ActivePanel;

	[SerializeField]
	private Text achievementTitle;

	[SerializeField]
	private Image achievementIcon;

	[SerializeField]
	private Sprite achievementIconDefault;

	[SerializeField]
	private Text achievementDescription;

	[SerializeField]
	private Button takeRewardButton;

	[SerializeField]
	private ExpSlider progressSlider;

	[SerializeField]
	private ItemPrefab rewardItem;

	[SerializeField]
	private Text scoreCount;

	/// <summary>
	/// Medal slots indexed by level; Init's loops require the achievement's level count to fit in
	/// this array and in medalsSprite.
	/// </summary>
	[SerializeField]
	private Image[] medals = new Image[3];

	/// <summary>
	/// Entries 0 to 2 are earned-medal sprites by level; entry 3 is used for every slot not yet
	/// earned.
	/// </summary>
	[SerializeField]
	private Sprite[] medalsSprite = new Sprite[4];

	public Vector3 myPos;

	private Achievement myAchieve;

	/// <summary>
	/// Run after a reward is taken; the window passes its ShowAll here.
	/// </summary>
	private Action checkDone;

	public bool Active
	{
		get
		{
			return ActivePanel.activeSelf;
		}
		set
		{
			ActivePanel.SetActive(value);
		}
	}

	public void Init(Achievement achieve, Action checkDone)
	{
		// Shown again, as the window's close hides every line.
		Active = true;
		myPos = base.transform.position;
		this.checkDone = checkDone;
		myAchieve = achieve;
		achievementTitle.text = achieve.name.Localize();
		// If the text replacement throws, the description falls back to the unreplaced localized
		// text.
		try
		{
			achievementDescription.text = Language.Get(achieve.name + "_info").Replace("{0}", achieve.maxProgress.ToString());
		}
		catch
		{
			achievementDescription.text = Language.Get(achieve.name + "_info");
		}
		int level = achieve.level;
		float progress = achieve.progress;
		float maxProgress = achieve.maxProgress;
		// With every reward taken, the line shows a full bar labelled "Max" and no reward or
		// button.
		if (achieve.RewardDone)
		{
			rewardItem.gameObject.SetActive(false);
			progressSlider.transform.parent.gameObject.SetActive(true);
			scoreCount.text = "Max";
			progressSlider.value = 1f;
			takeRewardButton.gameObject.SetActive(false);
		}
		else
		{
			Item reward = myAchieve.levels[achieve.level].reward;
			rewardItem.gameObject.SetActive(true);
			rewardItem.Init(reward.id, reward.Count.ToString());
			// The reward icon sits above the medal of the level being worked on, at a fixed local
			// height.
			rewardItem.transform.localPosition = new Vector3(medals[level].transform.localPosition.x, 19.5f);
			// Once progress reaches the maximum, the bar is replaced by the claim button.
			if (progress >= maxProgress)
			{
				progressSlider.transform.parent.gameObject.SetActive(false);
				takeRewardButton.gameObject.SetActive(true);
			}
			else
			{
				progressSlider.transform.parent.gameObject.SetActive(true);
				scoreCount.text = progress + "/" + maxProgress;
				// E.g. progress 3 of 10 shows "3/10" and a bar at 0.3.
				progressSlider.value = Mathf.Clamp01(progress / maxProgress);
				takeRewardButton.gameObject.SetActive(false);
			}
		}
		foreach (Image image in medals)
		{
			image.sprite = medalsSprite[3];
		}
		// Earned medals are the first level slots, or all levels once every reward is taken; e.g.
		// level 2 not done shows sprites 0 and 1 and leaves slot 2 on sprite 3.
		for (int j = 0; j < ((!achieve.RewardDone) ? achieve.level : achieve.levels.Count); j++)
		{
			medals[j].sprite = medalsSprite[j];
		}
	}

	/// <summary>
	/// Claims the reward, refreshes this line for the new level, then lets the window rebuild all
	/// lines.
	/// </summary>
	private void TakeRewards()
	{
		myAchieve.GetReward();
		Init(myAchieve, checkDone);
		checkDone();
	}

	/// <summary>
	/// Shows the line's panel only while its world y lies strictly between -4 and 4; the GameObject
	/// stays active, so this keeps running on scroll.
	/// </summary>
	public void HideObj()
	{
		myPos = base.transform.position;
		Active = base.transform.position.y > -4f & base.transform.position.y < 4f;
	}

	private void OnEnable()
	{
		takeRewardButton.onClick.AddListener(TakeRewards);
	}

	/// <summary>
	/// Clearing all listeners here keeps repeated enable and disable cycles from adding TakeRewards
	/// twice.
	/// </summary>
	private void OnDisable()
	{
		takeRewardButton.onClick.RemoveAllListeners();
	}
}

public class UIAchievementInterface : WindowBase
{
	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Text farmCount;

	[SerializeField]
	private Text doneCount;

	[SerializeField]
	public GUIList achievementsPool;

	[SerializeField]
	private ScrollRect scroller;

	private static UIAchievementInterface instance;

	/// <summary>
	/// Lines filled by the last load; CheckPosition and OnClose walk this list.
	/// </summary>
	private List<AchievementLine> allAchievments = new List<AchievementLine>();

	private static Comparison<Achievement> cvz;

	/// <summary>
	/// Current and goal positions read by UpdateScroll.
	/// </summary>
	private float currentX;

	private float targetX;

	private List<Achievement> achievmentsList => AchievementManager.Instance.Achivements;

	/// <summary>
	/// Detaches the scroll handler and stops any earlier load so two loads never add lines to the
	/// list at once.
	/// </summary>
	private void ShowAll()
	{
		isLoading = true;
		scroller.onValueChanged.RemoveAllListeners();
		allAchievments.Clear();
		StopAllCoroutines();
		StartCoroutine(LoadItemCoroutine());
	}

	private IEnumerator LoadItemCoroutine()
	{
		// Sorts a copy, leaving the manager's list in its own order.
		List<Achievement> tempList = new List<Achievement>(achievmentsList);
		tempList.Sort(Achievement.compare);
		doneCount.text = string.Empty;
		int done = 0;
		int total = 0;
		for (int i = 0; i < tempList.Count; i++)
		{
			AchievementLine achievementLine = achievementsPool.getElement(i, true) as AchievementLine;
			allAchievments.Add(achievementLine);
			achievementLine.Init(tempList[i], ShowAll);
			// Earned medals: the current level, or every level once all rewards are taken.
			done += ((!tempList[i].RewardDone) ? tempList[i].level : tempList[i].levels.Count);
			total += tempList[i].levels.Count;
			// Spreads the load over AnimationTime; e.g. 0.5 with 10 achievements waits 0.05
			// seconds per line.
			yield return new WaitForSeconds(AnimationTime / achievmentsList.Count);
		}
		doneCount.text = done + "/" + total;
		// The rest of this step still runs, since a coroutine only stops at its next yield.
		StopAllCoroutines();
		LoadAll();
	}

	private void LoadAll()
	{
		scroller.onValueChanged.AddListener(CheckPosition);
		isLoading = false;
	}

	private void CheckPosition(Vector2 scrollPos)
	{
		foreach (AchievementLine line in allAchievments)
		{
			line.HideObj();
		}
	}

	/// <summary>
	/// Returns manager indices of achievements that are done with a reward still to take and a
	/// level below their count, and writes the summed level over three per achievement to
	/// doneCount.
	/// </summary>
	private List<int> FirstDone()
	{
		int levelSum = 0;
		List<int> list = new List<int>();
		foreach (Achievement achievement in achievmentsList)
		{
			levelSum += achievement.level;
			if (achievement.done && !achievement.RewardDone && achievement.level < achievement.levels.Count)
			{
				list.Add(achievmentsList.IndexOf(achievement));
			}
		}
		doneCount.text = levelSum + "/" + achievmentsList.Count * 3;
		return list;
	}

	/// <summary>
	/// Moves the rect up by a fixed step every 0.05 seconds until currentX reaches targetX; it does
	/// nothing when currentX already is at or past targetX.
	/// </summary>
	private IEnumerator UpdateScroll(RectTransform rect)
	{
		float step = ScrollStepByDistance(Mathf.Abs(currentX - targetX));
		Debug.Log(step);
		while (currentX < targetX)
		{
			currentX += step;
			rect.localPosition = new Vector3(0f, currentX, 0f);
			if (currentX >= targetX)
			{
				StopAllCoroutines();
			}
			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Larger gaps take larger steps: 150 gives 42, 500 gives 83, 1000 gives 124.
	/// </summary>
	private float ScrollStepByDistance(float distance)
	{
		if (distance < 200f)
		{
			return 42f;
		}
		if (distance < 800f)
		{
			return 83f;
		}
		return 124f;
	}

	private void CloseWindow()
	{
		Close();
	}

	protected override void Awake()
	{
		// Stored before base.Awake so OnOpen can reach this window through instance.
		instance = this;
		base.Awake();
	}

	public override void OnOpen()
	{
		instance.gameObject.SetActive(true);
		instance.ShowAll();
		closeButton.onClick.AddListener(CloseWindow);
	}

	/// <summary>
	/// Hides every line's panel, puts the pool back at y 165 and stops reacting to scrolling.
	/// </summary>
	public override void OnClose()
	{
		foreach (AchievementLine line in allAchievments)
		{
			line.Active = false;
		}
		RectTransform poolRect = achievementsPool.GetComponent<RectTransform>();
		poolRect.localPosition = new Vector3(0f, 165f, 0f);
		scroller.onValueChanged.RemoveAllListeners();
	}

	/// <summary>
	/// Opens only from the player's appear level up; below it, shows floating text with the level
	/// needed.
	/// </summary>
	protected override bool TryOpen()
	{
		if (Player.Current.level >= Player.Current.Achievements.appearLevel)
		{
			return true;
		}
		SoaringText.instance.Init(Player.Current.Achievements.appearLevel, 1f);
		return false;
	}
}
