/*
 * Draws one delivery-station car quest slot in one of three states: a cooldown clock when its
 * quest sits in the deleted-quests manager, a disabled empty slot when there is no quest, or the
 * slot number, coin and experience rewards and a ready mark. Delete puts the slot into the clock
 * state, and EnableQuest replaces its quest with a newly generated one; both finish through
 * Refresh.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class CarQuestItem : GUIItem
{
	public GameObject Mark;

	public GameObject Item;

	public Text CoinsText;

	public Text ExpText;

	public Text NumberText;

	public Text QuestName;

	public GameObject Clock;

	public int Number;

	[HideInInspector]
	public CarQuestInfo QuestInfo;

	public void OnClick()
	{
		UICarQuests.Instance.Select(this);
	}

	public void Refresh(CarQuestInfo questInfo, int number = -1)
	{
		QuestInfo = questInfo;
		if (questInfo != null)
		{
			QuestName.text = Language.Get(questInfo.Name);
		}
		// -1 keeps the slot number set earlier; any other value is stored and also copied into the
		// quest.
		if (number != -1)
		{
			Number = number;
			QuestInfo.Number = Number;
		}
		// The deleted check comes before the null check, so a deleted quest shows the clock and
		// returns before the buttons are enabled or disabled.
		if (IsDeleted())
		{
			Item.SetActive(false);
			Clock.SetActive(true);
			return;
		}
		Clock.SetActive(false);
		if (questInfo == null)
		{
			DisableItem();
			return;
		}
		Item.SetActive(true);
		GetComponent<Button>().enabled = true;
		GetComponent<EnhancedButton>().enabled = true;
		NumberText.text = Number.ToString();
		CoinsText.text = questInfo.GetCoinReward().ToString();
		ExpText.text = questInfo.GetExpReward().ToString();
		Mark.SetActive(QuestInfo.IsReady());
	}

	private void DisableItem()
	{
		Item.SetActive(false);
		GetComponent<Button>().enabled = false;
		GetComponent<EnhancedButton>().enabled = false;
	}

	public void EnableQuest()
	{
		CarQuestInfo questInfo = QuestInfo;
		// The old quest is kept so it can be taken out of the deleted-quests manager after the new
		// one is generated.
		QuestInfo = Player.Current.Quests.GenerateCarQuestInfo(true);
		Player.Current.Quests.DeletedCarQuestsManager.Remove(questInfo);
		// Number counts from 1, so slot 1 writes index 0 of the station's quest array.
		DeliveryStation.Instance.CarQuests[Number - 1] = QuestInfo;
		Refresh(QuestInfo);
		Item.SetActive(true);
		Clock.SetActive(false);
		UICarQuests.Instance.Select(this);
	}

	public void Delete()
	{
		Player.Current.Quests.EnabledNames.Add(QuestInfo.Name);
		// The quest is recorded with the current Clocks.time, so the Refresh below finds it
		// deleted and shows the clock.
		Player.Current.Quests.DeletedCarQuestsManager.Add(QuestInfo, Clocks.time);
		StopCoroutine(Player.Current.Quests.UpdateDeletedQuest());
		StartCoroutine(Player.Current.Quests.UpdateDeletedQuest());
		Refresh(QuestInfo);
	}

	public bool IsDeleted()
	{
		return QuestInfo != null && Player.Current.Quests.DeletedCarQuestsManager.ContainsKey(QuestInfo);
	}
}
