// The game's wrapper around the offer wall, where a player earns free gems.
public static class TapjoyMimenia
{
	public static void ShowOffers()
	{
		Tapjoy.ShowOffers();
	}
}
