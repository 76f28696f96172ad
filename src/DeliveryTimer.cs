/*
 * Shows the countdown for one deleted car order. ShowPanel works out the seconds left from the
 * time the order was deleted. UpdateTimer then refreshes the text only for that same order, and
 * only while the panel is active.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

// Shows how long a deleted delivery order waits before a new one takes its slot.
public class DeliveryTimer : MonoBehaviour
{
	[SerializeField]
	private Text timerText;

	private CarQuestInfo shown;

	public void ShowPanel(CarQuestInfo _quest)
	{
		shown = _quest;
		gameObject.SetActive(true);
		long deletedAt;
		CBQuestManager quests = Player.Current != null ? Player.Current.Quests : null;
		if (_quest != null && quests != null && quests.DeletedCarQuestsManager.TryGetValue(_quest, out deletedAt))
			SetTime(quests.NewCarQuestTime - (Clocks.time - deletedAt));
	}

	public void UpdateTimer(CarQuestInfo _quest, long _secondsLeft)
	{
		if (_quest == shown && gameObject.activeSelf)
			SetTime(_secondsLeft);
	}

	private void SetTime(long _secondsLeft)
	{
		timerText.text = Clocks.SecToTime(Mathf.Max(0, (int)_secondsLeft));
	}
}
