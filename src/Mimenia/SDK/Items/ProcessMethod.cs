namespace Mimenia.SDK.Items
{
	/// <summary>
	/// How PlayerItems adds items when the storage may be too small.
	/// </summary>
	public enum ProcessMethod
	{
		Reject,   // all or nothing: nothing is added unless everything fits
		Partial,  // adds what fits, the rest is lost
		NoCheck,  // adds everything, past the storage size
		Force,    // as NoCheck, for bought items
		Net,      // as NoCheck, for items the game grants itself
		Instant,  // as Reject, and the effect plays at once even while effects are held
		Trade,    // as Reject, for sale proceeds
		One,      // as NoCheck, for one-off grants from outside services
		Silently  // as NoCheck, with no effect shown
	}
}
