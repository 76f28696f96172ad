namespace Mimenia.SDK.Items
{
	public static class ItemHelper
	{
		/// <summary>
		/// Scales each rate by _factor and rounds it: 0.5 coins per unit at 7 units gives 4 coins.
		/// </summary>
		public static Item[] Convert(ItemFloat[] _rates, int _factor)
		{
			var result = new Item[_rates.Length];
			for (int i = _rates.Length - 1; i >= 0; i--)
				result[i] = (_rates[i] * _factor).Round();
			return result;
		}
	}
}
