using System;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK
{
	// Interface events shared between windows: plain delegate fields that senders call and null-check.
	public static class UIEventManager
	{
		public delegate void ReciepeDragOverAct(int _recipeId);

		public static ReciepeDragOverAct onReciepeDragStart;
		public static ReciepeDragOverAct onReciepeDragEnd;
		public static Action<EntityBase> OnProducerDragStart;
		public static Action<bool> needShowMainUI;
	}
}
