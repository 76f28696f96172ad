using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

namespace Mimenia.SDK
{
	// Decides when an area may be unlocked and what it costs and gives. The base lets any area be unlocked
	// and keeps each area's own price and reward.
	public class AreaInfoController : MonoBehaviour
	{
		// Null when the area can be unlocked now, otherwise the text that says why not.
		public virtual string GetAreaUnlockable(Area _area)
		{
			return null;
		}

		public virtual List<Item> GetAreaPrice(Area _area, List<Item> _customPrice)
		{
			return _customPrice;
		}

		public virtual List<Item> GetAreaReward(Area _area, List<Item> _customReward)
		{
			return _customReward;
		}
	}
}
