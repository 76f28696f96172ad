// A delivery task: waiting for its goods, goods at hand (ready to load), loaded.
public enum OtherQuestState
{
	active,
	ready,
	done
}
