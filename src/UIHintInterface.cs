using UnityEngine;
using Mimenia.SDK.GUI;
using UnityEngine.UI;

/// <summary>
/// The city's window: its name, which the player gives here, and its population against its limit,
/// with a warning when the limit is reached.
/// </summary>
public class UIHintInterface : WindowBase
{
	[SerializeField]
	protected Text titleText;
	[SerializeField]
	RectTransform hintTransform;
	[SerializeField]
	private Transform hintBG;
	[SerializeField]
	private Text currentCountText;
	[SerializeField]
	private Text maxCountText;
	[SerializeField]
	private Text attentionText;
	[SerializeField]
	private SpriteToggle attentionImage;
	[SerializeField]
	private InputField nameField;

	public static UIHintInterface Instance;

	protected override void Awake()
	{
		// Last window to wake becomes the static instance.
		Instance = this;
		base.Awake();
	}

	public void Init()
	{
		if (Mimenia.SDK.Player.Current == null)
		{
			Debug.LogError("Player.Current");
			Close();
			return;
		}

		if (CityBillboard.Instance != null)
		{
			titleText.text = CityBillboard.Instance.CityName;
			titleText.enabled = true;
			// The city is named here: the name typed in is given once the field is left.
			nameField.text = CityBillboard.Instance.CityName;
			nameField.onEndEdit.RemoveAllListeners();
			nameField.onEndEdit.AddListener(_name =>
			{
				CityBillboard.Instance.SetName(_name);
				titleText.text = CityBillboard.Instance.CityName;
			});
		}
		else
		{
			titleText.enabled = false;
		}
		nameField.gameObject.SetActive(CityBillboard.Instance != null);

		// Counted population includes the incomplete population, so the warning can show before
		// housing is actually filled.
		var currentCount = Mimenia.SDK.Player.Current.Population.Value + Population.IncompletePopulationInfo.Value;
		var maxCount = Mimenia.SDK.Player.Current.Population.Limit;
		currentCountText.text = currentCount.ToString();
		maxCountText.text = maxCount.ToString();
		// Reaching the limit exactly already counts as full, e.g. 20 of 20 shows the warning.
		var attentionState = currentCount >= maxCount;
		attentionImage.Active = attentionState;
		attentionText.text = attentionState ? Language.Get("attention_text_people") : Language.Get("default_text_people");
	} 

	public override void OnOpen()
	{
        Init();
	}
}
