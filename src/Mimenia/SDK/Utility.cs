namespace Mimenia.SDK
{
	// Home of the SDK's general helpers; VCFreeArea imports it under this name and calls nothing on it.
	public static class Utility
	{
	}
}
