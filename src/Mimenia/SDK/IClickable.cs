namespace Mimenia.SDK
{
	// A map object that reacts to a tap.
	public interface IClickable
	{
		void OnTap();
	}
}
