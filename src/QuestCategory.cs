// The quest lists of CBQuestManager; the higher value comes first in the pending queue.
public enum QuestCategory : byte
{
	Generic = 0,
	Story = 1,
	Character = 2,
	Special = 3
}
