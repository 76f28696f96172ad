/*
 * Shows a message window about people in one of two variants. The max variant uses the House shop
 * category, the max-people sprite and house sprite 0. The work variant uses the Business category,
 * the people sprite and house sprite 1. Show closes the shop, then defers the chosen initializer
 * until other windows have closed.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class NeedPeopleMessages : WindowBase
{
	[SerializeField] private Button closeButton;
	[SerializeField] private Button okButton;
	[SerializeField] private Text titleText;
	[SerializeField] private Text desText;
	[SerializeField] private Image peopleImage;
	[SerializeField] private Image houseImage;
	/// <summary>
	/// InitMax shows index 0 and InitWork shows index 1, so the array needs at least two sprites.
	/// </summary>
	[SerializeField] private Sprite[] houseSprite = new Sprite[2];

	private const string MaxPeopleTitleLocale = "maxPeopleLocale";
	private const string MaxPeopleTextLocale = "maxPeopleTextLocale";

	private const string WorkPeopleTitleLocale = "workPeopleLocale";
	private const string WorkPeopleTextLocale = "workPeopleTextLocale";

	/// <summary>
	/// Awake sets this to the most recently awakened instance; the main interface's people button
	/// reaches Show through it.
	/// </summary>
	public static NeedPeopleMessages Instance { get; set; }

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	public void InitWork()
	{
		ShopWindow.Show(EntityCategory.Business);
		Open();
		titleText.text = Language.Get(WorkPeopleTitleLocale);
		desText.text = Language.Get(WorkPeopleTextLocale);
		peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
		houseImage.sprite = houseSprite[1];
	}

	public void InitMax()
	{
		ShopWindow.Show(EntityCategory.House);
		Open();
		titleText.text = Language.Get(MaxPeopleTitleLocale);
		desText.text = Language.Get(MaxPeopleTextLocale);
		peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.MaxPeople);
		houseImage.sprite = houseSprite[0];
	}

	public void Show(bool max)
	{
		// The shop is closed before the wait so that WaitCloseWindows, which loops while any
		// window is open, can finish; the chosen init then calls ShopWindow.Show with its
		// category.
		WindowBase.Close<ShopWindow>();
		if (max)
		{
			UIMainInterface.MainInterface.WaitCloseWindows(InitMax, 0.5f);
		}
		else
		{
			UIMainInterface.MainInterface.WaitCloseWindows(InitWork, 0.5f);	
		}
	}

	public override void OnOpen()
	{
		// OnOpen adds these listeners on each opening and OnClose removes them all, so a click
		// calls Close once and not once per earlier opening.
		okButton.onClick.AddListener(() => Close());
		closeButton.onClick.AddListener(() => Close());
		base.OnOpen();
	}

	public override void OnClose()
	{
		okButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		base.OnClose();
	}
}
