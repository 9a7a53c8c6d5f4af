/*
 * Shows a popup saying the player lacks workers or room for more people, alongside the shop for
 * the matching entity category. Show picks the variant, and InitWork or InitMax then opens the
 * popup and fills its texts and images. OnOpen and OnClose work as a pair, so each button holds
 * one close listener per opening.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Entities;
using UnityEngine;
using UnityEngine.UI;

public class NeedPeopleMessages : WindowBase
{
	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Button okButton;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text desText;

	[SerializeField]
	private Image peopleImage;

	[SerializeField]
	private Image houseImage;

    [SerializeField]
    private Sprite[] houseSprite = new Sprite[2];

    private const string MaxPeopleTitleLocale = "maxPeopleLocale";

    private const string MaxPeopleTextLocale = "maxPeopleTextLocale";

    private const string WorkPeopleTitleLocale = "workPeopleLocale";

    private const string WorkPeopleTextLocale = "workPeopleTextLocale";

    public static NeedPeopleMessages Instance
    {
        get;
        set;
    }

    protected override void Awake()
    {
        base.Awake();
        // The last instance to wake is the one reached through Instance.
        Instance = this;
    }

    public void InitWork()
    {
        ShopWindow.Show(EntityCategory.Work);

        Open();
        titleText.text = Language.Get(WorkPeopleTitleLocale);
        desText.text = Language.Get(WorkPeopleTextLocale);

        peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
        houseImage.sprite = houseSprite[1];
    }

    public void InitMax()
    {

        ShopWindow.Show(EntityCategory.MaxPopulation);
        Open();
        titleText.text = Language.Get(MaxPeopleTitleLocale);
        desText.text = Language.Get(MaxPeopleTextLocale);
        peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.MaxPeople);
        houseImage.sprite = houseSprite[0];
    }

    public void Show(bool max)
    {
        // Any open shop is closed first, and the chosen Init method then shows it again with its
        // own category.
        Close<ShopWindow>();

        if (max)
        {
            InitMax();
        }
        else
        {
            InitWork();
        }
    }

    public override void OnOpen()
    {
        okButton.onClick.AddListener(() =>
        {
            Close();
        });

        closeButton.onClick.AddListener(() =>
        {
            Close();
        });

        base.OnOpen();
    }

    public override void OnClose()
    {
        // This clearing keeps OnOpen's AddListener calls from piling up over repeated openings;
        // listeners set in the inspector are not removed.
        okButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();

        base.OnClose();
    }
}
