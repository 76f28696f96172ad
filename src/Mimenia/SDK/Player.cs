using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

namespace Mimenia.SDK
{
	// A player's city: the object holding the player's parts (the PlayerStored components beside this one:
	// items, entities, quests, population ...), the level and the save. Current is the user's own player,
	// Active the one whose city is shown (a friend's while visiting). Player must be the first component of
	// its object, so that the parts know their player when they wake.
	public class Player : MonoBehaviour
	{
		public delegate void SaveCheck(ref bool _canSave);

		public static Player Current { get; private set; }
		public static Player Active { get; private set; }

		public static event Action<Player, bool> OnBeforeLoad;
		public static event Action<Player, bool> OnLoaded;
		public static event Action<Player, bool> OnAfterLoaded;
		public static event Action<Player> OnLevelUp;
		public static event Action<Player> OnLevelUpAnimation;
		public static event Action<Player> OnActiveChanged;
		public static event Action NewBuildingListUpdate;
		// Any handler may forbid saving now (a tutorial step in progress, say).
		public static event SaveCheck CanSave;

		[ExpressionArgument("L", 1d, "Player level")]
		public Expression LevelExperience = new Expression("50 * L ^ 1.5");
		[ExpressionArgument("L", 2d, "Level reached")]
		public Expression LevelCoins = new Expression("100 * L");
		[ExpressionArgument("L", 2d, "Level reached")]
		public Expression LevelGems = new Expression("1 + L / 10");
		public int FacebookLevel = 4;

		private PlayerStored[] parts = new PlayerStored[0];
		private JsonObject saved;
		private readonly List<int> news = new List<int>();
		private DateTime savedAt;
		private DateTime loadedAt;
		private DateTime lastSync;
		private bool hasSave;
		private bool activated;

		public static GameVersion CurrentVersion
		{
			get { return new GameVersion(Application.version); }
		}

		// Friends come with the level FacebookLevel.
		public static bool FBAvailible
		{
			get { return Current != null && Current.level >= FBLevel; }
		}

		public static int FBLevel
		{
			get { return Current != null ? Current.FacebookLevel : 0; }
		}

		public int level { get; private set; }
		public string UserId { get; internal set; }
		public bool Loaded { get; private set; }
		public GameVersion SaveVersion { get; private set; }
		internal int RewardedLevel { get; set; }

		public PlayerItems Items { get; private set; }
		public EntitiesController Entities { get; private set; }
		public CBQuestManager Quests { get; private set; }
		public QuestManagerCitizen CitizenQuests { get; private set; }
		public QuestManagerBoard BoardQuests { get; private set; }
		public QuestManagerCamelcade CamelcadeQuests { get; private set; }
		public Population Population { get; private set; }
		public AchievementManager Achievements { get; private set; }

		// The day changed since the save now loaded was written.
		public bool IsDateChanged { get; private set; }

		// The day changed since the last load or save.
		public bool IsDateChangedNow
		{
			get { return lastSync.Date != DateTime.Now.Date; }
		}

		// The clock passed _hour:00 since the last load or save.
		public bool IsTimeReachedNow(int _hour)
		{
			return HourPassed(lastSync, DateTime.Now, _hour);
		}

		// The clock passed _hour:00 between the loaded save and its load.
		public bool IsTimeReachedOffline(int _hour)
		{
			return hasSave && HourPassed(savedAt, loadedAt, _hour);
		}

		public bool IsNewBuilding(int _entityId)
		{
			return news.Contains(_entityId);
		}

		public int NewsInList(List<int> _entityIds)
		{
			int count = 0;
			foreach (var id in _entityIds)
				if (news.Contains(id))
					count++;
			return count;
		}

		public void RemoveFromNews(List<int> _entityIds)
		{
			if (news.RemoveAll(_entityIds.Contains) > 0 && NewBuildingListUpdate != null)
				NewBuildingListUpdate();
		}

		private void Awake()
		{
			// The user's own player is the one shown from the start; its parts are activated once its save is loaded.
			if (Current == null)
				Current = Active = this;
			level = 1;
			parts = GetComponents<PlayerStored>();
			var names = new HashSet<string>();
			foreach (var part in parts)
			{
				part.Player = this;
				// Parts are saved under their short names, so two parts with one name would overwrite each other.
				string key = part.GetNameShort();
				if (key == null)
					Debug.LogError("Player: " + part.GetType().Name + " has no NameShort and is not saved");
				else if (!names.Add(key))
					Debug.LogError("Player: two parts are saved as " + key);
			}
			Items = GetComponent<PlayerItems>();
			Entities = GetComponent<EntitiesController>();
			Quests = GetComponent<CBQuestManager>();
			CitizenQuests = GetComponent<QuestManagerCitizen>();
			BoardQuests = GetComponent<QuestManagerBoard>();
			CamelcadeQuests = GetComponent<QuestManagerCamelcade>();
			Population = GetComponent<Population>();
			Achievements = GetComponent<AchievementManager>();
			if (Items != null)
				Items.ItemsUpdatedEvent += (_id, _count, _tag) =>
				{
					if (_id == ItemDatabase.instance.expId)
						CheckLevel();
				};
		}

		private void Start()
		{
			if (this == Current)
				StartCoroutine(Players.StartGame(this));
		}

		private void OnApplicationPause(bool _paused)
		{
			if (_paused)
				Save();
		}

		private void OnApplicationQuit()
		{
			Save();
		}

		// Writes the save of the user's own player, unless a CanSave handler forbids it now.
		public bool Save()
		{
			if (!Loaded || this != Current)
				return false;
			bool allowed = true;
			if (CanSave != null)
				CanSave(ref allowed);
			if (!allowed)
				return false;
			Players.Write(Serialize());
			return true;
		}

		// The whole save: each part under its short name, the subscribed extra data under "data" and the
		// player's own values under "player". A part that may not save now keeps its last saved data.
		public JsonObject Serialize()
		{
			var result = new JsonObject();
			if (saved != null)
				foreach (var pair in saved)
					result[pair.Key] = pair.Value;
			foreach (var part in parts)
			{
				string key = part.GetNameShort();
				if (key == null || !part.CanSave())
					continue;
				try
				{
					var data = part.Serialize();
					if (data == null)
						result.Remove(key);
					else
						result[key] = data;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			result[SubscribedKey] = PlayerData.Serialize(this, JSONHelper.Get<JsonObject>(saved, SubscribedKey));

			var newsIds = new JsonArray(news.Count);
			foreach (var id in news)
				newsIds.Add(id);
			lastSync = DateTime.Now;
			result[OwnKey] = new JsonObject
			{
				{ "id", UserId },
				{ "lvl", level },
				{ "rl", RewardedLevel },
				{ "news", newsIds },
				{ "ver", CurrentVersion.ToString() },
				{ "t", lastSync.ToBinary() }
			};
			saved = result;
			return result;
		}

		// Restores the player from a save, or starts a new game when _save is null. Every part gets its data
		// (null when it has none) after all parts were told to clear.
		internal void Load(JsonObject _save, bool _isFirstLoad)
		{
			Loaded = false;
			Raise(OnBeforeLoad, _isFirstLoad);

			var own = JSONHelper.Get<JsonObject>(_save, OwnKey);
			hasSave = own != null;
			loadedAt = DateTime.Now;
			savedAt = hasSave ? DateTime.FromBinary(JSONHelper.Get(own, "t", loadedAt.ToBinary())) : loadedAt;
			lastSync = loadedAt;
			IsDateChanged = hasSave && savedAt.Date != loadedAt.Date;
			UserId = JSONHelper.Get(own, "id", UserId) ?? Guid.NewGuid().ToString("N");
			SaveVersion = hasSave ? new GameVersion(JSONHelper.Get(own, "ver", "1.0")) : CurrentVersion;
			level = Math.Max(1, JSONHelper.Get(own, "lvl", 1));
			RewardedLevel = JSONHelper.Get(own, "rl", level);
			news.Clear();
			foreach (var id in JSONHelper.Get(own, "news", new JsonArray()))
			{
				int entityId;
				if (JsonObject.TryConvert(id, out entityId))
					news.Add(entityId);
			}

			foreach (var part in parts)
				part.BeforeDeserialize();
			foreach (var part in parts)
			{
				try
				{
					part.Deserialize(JSONHelper.Get<JsonObject>(_save, part.GetNameShort()));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			PlayerData.Deserialize(this, JSONHelper.Get<JsonObject>(_save, SubscribedKey));
			saved = _save;

			// Experience earned by a save written before a level table change still counts, silently.
			if (Items != null)
				level = Math.Max(level, PlayerExperience.LevelForExperience(Items.ItemCount(ItemDatabase.instance.expId)));
			if (!hasSave)
				RewardedLevel = level;
			Loaded = true;
			Raise(OnLoaded, _isFirstLoad);
			Raise(OnAfterLoaded, _isFirstLoad);
		}

		// Each handler on its own, so that one failing handler does not keep the others from the load.
		private void Raise(Action<Player, bool> _event, bool _isFirstLoad)
		{
			if (_event == null)
				return;
			foreach (Action<Player, bool> handler in _event.GetInvocationList())
			{
				try
				{
					handler(this, _isFirstLoad);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal object GetSubscribedData(string _key)
		{
			return JSONHelper.Get<object>(JSONHelper.Get<JsonObject>(saved, SubscribedKey), _key);
		}

		// Shows _player's city: the parts of the city left are told they are hidden, those of _player that
		// they are shown.
		internal static void MakeActive(Player _player)
		{
			if (Active == _player && (_player == null || _player.activated))
				return;
			var previous = Active == _player ? null : Active;
			Active = _player;
			if (previous != null)
			{
				previous.activated = false;
				foreach (var part in previous.parts)
					part.OnDeactivated();
			}
			if (_player != null)
			{
				_player.activated = true;
				foreach (var part in _player.parts)
					part.OnActivated();
			}
			if (previous != null && OnActiveChanged != null)
				OnActiveChanged(_player);
		}

		// The level-up window was closed and its reward taken.
		internal void LevelUpShown()
		{
			if (OnLevelUpAnimation != null)
				OnLevelUpAnimation(this);
		}

		private void CheckLevel()
		{
			if (!Loaded || Items == null)
				return;
			int reached = PlayerExperience.LevelForExperience(Items.ItemCount(ItemDatabase.instance.expId));
			while (level < reached)
			{
				level++;
				foreach (var entity in EntityDatabase.GetNews(level).NewEntities)
					if (!news.Contains(entity.id))
						news.Add(entity.id);
				if (OnLevelUp != null)
					OnLevelUp(this);
				PlayerExperience.RaiseLevelUp();
				if (NewBuildingListUpdate != null)
					NewBuildingListUpdate();
			}
		}

		private static bool HourPassed(DateTime _from, DateTime _to, int _hour)
		{
			var next = _from.Date.AddHours(_hour);
			if (next <= _from)
				next = next.AddDays(1);
			return next <= _to;
		}

		private const string OwnKey = "player";
		private const string SubscribedKey = "data";
	}
}
