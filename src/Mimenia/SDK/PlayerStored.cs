/*
 * Base component for per-player data that is written to and read from a JsonObject and belongs to
 * one Player. Saving is allowed only while that Player is Player.Active, and the lifecycle hooks
 * are empty virtual defaults.
 */
using System;
using System.Reflection;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK
{
	public abstract class PlayerStoredOptional : PlayerStored
	{
	}

	public abstract class PlayerStored : MonoBehaviour, ISerializable<JsonObject>
	{
		[NonSerialized, HideInInspector]
		public Player Player;

		public const string NameShort = "NameShort";
		public const string NameFull = "NameFull";

		[CanBeNull]
		public abstract JsonObject Serialize();

		public abstract void Deserialize([CanBeNull] JsonObject _data);

		public virtual string GetNameShort()
		{
			// Looks up a static field named NameShort on the runtime type, counting private and
			// inherited fields, so the value comes from whichever subclass is instantiated.
			return this.GetType().GetStaticFieldValue<string>(NameShort, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
		}

		public virtual string GetNameFull()
		{
			return this.GetType().GetStaticFieldValue<string>(NameFull, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
		}

		public virtual bool CanSave()
		{
			// True only when this component's Player is the same instance as Player.Active.
			return object.ReferenceEquals(Player.Active, this.Player);
		}

		public virtual void OnActivated()
		{
		}

		public virtual void OnDeactivated()
		{
		}

		public virtual void BeforeDeserialize()
		{
		}
	}
}
