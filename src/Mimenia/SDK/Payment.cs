using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK
{
	// The SDK's way to pay a price, with the shape of the game's own Payment, which does the work. Code inside
	// the Mimenia.SDK namespaces that writes Payment reaches this class.
	public static class Payment
	{
		public delegate void EventHandler();

		public static void Pay(IList<Item> _price, StatisticTag _tag, EventHandler _onAccepted, EventHandler _onDeclined = null, GameObject _target = null)
		{
			global::Payment.Pay(_price, _tag, Handler(_onAccepted), Handler(_onDeclined), _target);
		}

		public static void Pay(Item _price, StatisticTag _tag, EventHandler _onAccepted, EventHandler _onDeclined = null, GameObject _target = null)
		{
			global::Payment.Pay(_price, _tag, Handler(_onAccepted), Handler(_onDeclined), _target);
		}

		private static global::Payment.EventHandler Handler(EventHandler _handler)
		{
			return _handler == null ? null : new global::Payment.EventHandler(_handler);
		}
	}
}
