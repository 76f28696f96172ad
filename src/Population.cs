/*
 * Tracks the player's population and its limit, rebuilt from entity events instead of save data:
 * Serialize returns null, and BeforeDeserialize resets the totals to zero and LimitStart. Static
 * handlers on entity creation, destruction, repair and builder events adjust per-type counts, the
 * value and the limit. Each instance of a type can add a different limit, taken from an indexed
 * list. Buildings under construction are summed lazily into IncompletePopulationInfo, which
 * builder events and loads reset. A purchase hook refuses entities whose population would exceed
 * the limit.
 */
using System.Collections.Generic;
using Candlelight;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Storing;
using Mimenia.SDK.Serialization;
using JetBrains.Annotations;
using Mimenia.SDK.Resources;
using UnityEngine;

public class Population : PlayerStored
{
	public class PopulationInfo
	{
		public EntityData Target;
		public int Value;
		private List<int> limit;

		public PopulationInfo() {}

		public PopulationInfo(EntityData _entry)
		{
			Target = _entry;
			FilterValuesLocalData loc = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(_entry);
			if (loc != null)
			{
				Value = loc.GetValue("population", 0);
				limit = null;
				int i = 1;
				int l;
				// Reads maxPopulation1, maxPopulation2 and so on until a value is not positive,
				// with plain maxPopulation as the fallback for the first. Values 5, 3, then 0 give
				// limits [5, 3].
				do
				{
					l = loc.GetValue("maxPopulation" + i, 0);
					if (l <= 0 && i == 1)
						l = loc.GetValue("maxPopulation", 0);
					i++;
					if (l > 0)
					{
						if (limit == null)
							limit = new List<int>(1);
						limit.Add(l);
					}
				} while(l > 0);
			}
			else
			{
				Value = 0;
				limit = null;
			}
		}

		public PopulationInfo(int _value, int _limit)
		{
			Value = _value;
			// A limit of zero or less means none.
			limit = _limit <= 0 ? null : new List<int>{_limit};
		}

		public PopulationInfo(PopulationInfo _source, int _index) : this(_source.Value, _source.Limit(_index))
		{
			Target = _source.Target;
		}

		public List<int> Limit()
		{
			return limit;
		}

		public int Limit(Player _player)
		{
			if (limit == null || Target == null)
				return 0;

			// The index is the number of complete plus under-construction instances of Target
			// already counted.
			IntPair counts = _player.Population.existingEntities.GetOrDefault(Target.id);
			if (counts == null)
				return Limit(0);
			return Limit(counts.Left + counts.Right);
			
		}

		public int Limit(int _index)
		{
			return limit.GetClamped(_index);
		}

		/// <summary>
		/// Если хоть какой-то знак больше нуля - отображать
		/// </summary>
		public bool IsFilled
		{
			get { return Value != 0 || limit != null; }
		}

		public static PopulationInfo operator +(PopulationInfo _lhs, PopulationInfo _rhs)
		{
			// Changes and returns _lhs. Only the first limit entries are summed, or the whole list
			// is copied when _lhs has none. Callers keep a fresh object on the left so cached
			// infos stay unchanged.
			_lhs.Value += _rhs.Value;

			if (_rhs.limit != null)
			{
				if (_lhs.limit == null)
					_lhs.limit = new List<int>(_rhs.limit);
				else _lhs.limit[0] += _rhs.limit[0];
			}

			return _lhs;
		}
	}

	public const string NameShort = "ppl";
	public const string NameFull = "Population";
	[PropertyBackingField("Value")]
	[SerializeField]
	int value;
	[PropertyBackingField("Limit")]
	[SerializeField]
	int limit;

	[Tooltip("Начальный лимит населения")]
	public int LimitStart = 100;

	public static event System.Action<Population> OnValuesGlobalChanged;

	public static event System.Action<int> OnValuesDown;
	public static event System.Action<int> OnValuesUP;

	public static event System.Action<int> OnLimitUP;

    public event System.Action OnValuesChanged;

	/// <summary>
	/// Keyed by entity type id: Left counts finished instances, Right those under construction.
	/// </summary>
	Dictionary<int, IntPair> existingEntities;

	public int ExistingComplete(EntityData _entity)
	{
		IntPair counts = existingEntities.GetOrDefault(_entity.id);
		return counts == null ? 0 : counts.Left;
	}

	public int ExistingIncomplete(EntityData _entity)
	{
		IntPair counts = existingEntities.GetOrDefault(_entity.id);
		return counts == null ? 0 : counts.Right;
	}

	public PopulationInfo IncompletePopulationInfo
	{
		get
		{
			if (incompleteInfo == null)
			{
				List<EntityBuilder> builders = Player.Entities.GetEntities<EntityBuilder>();

				incompleteInfo = new PopulationInfo();

				// Right counts are rebuilt from scratch on each recompute.
				foreach (IntPair counts in existingEntities.Values)
					counts.Right = 0;
				List<EntityData> multi = new List<EntityData>(builders.Count);
				foreach (EntityBuilder builder in builders)
				{
					PopulationInfo info = GetPopulationInfo(builder.EntityData);
					if (info == null)
						continue;

					existingEntities.GetOrNew(builder.EntityID).Right++;
					// Types with at most one limit add directly; types with several are summed per
					// instance index below.
					switch (info.Limit().CountSafe())
					{
						case 0:
						case 1:

							incompleteInfo += info;
							break;
						default:
							multi.AddOnce(builder.Entity);
							break;
					}
				}

				foreach (EntityData info in multi)
				{
					List<EntityBase> bases = Player.Entities.GetEntities(info);
					List<EntityBuilder> builds = Player.Entities.GetEntities<EntityBuilder>(info);

					// Indices run over the last builds.Count slots: 3 entities with 2 builders
					// give indices 1 and 2.
					for (int i = bases.Count - builds.Count; i < bases.Count; i++)
					{
						incompleteInfo += new PopulationInfo(GetPopulationInfo(info), i);
					}
				}
			}

			return incompleteInfo;
		}
	}

	private PopulationInfo incompleteInfo;

	private static Dictionary<int, PopulationInfo> infos;

	private static readonly PopulationInfo emptyInfo = new PopulationInfo();

	public static PopulationInfo GetPopulationInfo(EntityData _entity)
	{
		if (_entity == null)
			return emptyInfo;

		if (infos == null)
		{
			// The cache is filled once from the whole database; types with no population data
			// resolve to the shared emptyInfo.
			infos = new Dictionary<int, PopulationInfo>(EntityDatabase.instance.maxID + 1);

			foreach (EntityData entry in EntityDatabase.instance.entries)
			{
				PopulationInfo info = new PopulationInfo(entry);
				if (info.IsFilled)
					infos.Add(entry.id, info);
			}
		}

		return infos.GetOrDefault(_entity.id, emptyInfo);
	}

	private static void ResetIncompleteInfo(Population _population)
	{
		if (_population != null)
			_population.incompleteInfo = null;
	}

	static Population()
    {
		EntityBuilder.OnGlobalConfirm += (_builder, _b) =>
		{
			// When a builder is confirmed, the pending sum is reset and recomputed at once.
			ResetIncompleteInfo(_builder.Player.Population);
			PopulationInfo inf = _builder.Player.Population.IncompletePopulationInfo;
			if (_b)
				OnEntityAppear(_builder, 1);
		};
		EntityBuilder.OnGlobalBuilt += (_base, _b) =>
		{
			ResetIncompleteInfo(_base.Player.Population);
		};
		Player.OnBeforeLoad += (_player, _b) =>
		{
			ResetIncompleteInfo(_player.Population);
		};
		EntityBase.OnEntityCreate += _e => OnEntityAppear(_e, 1);
        EntityBase.OnEntityDestroy += (_base, _b) =>
        {
	        // Only destruction with a false flag lowers the counts.
	        if (!_b)
		        OnEntityAppear(_base, -1);
        };
        EntityRepairable.OnEntityRepaired += _entity => OnEntityAppear(_entity, 1);

		EntityData.OnCanBuy += CheckPopulationLimit;
	}

    private static void OnEntityAppear(EntityBase _entityBase, int _mlt)
    {
	    // Builders, unrepaired repairables and types without population data do not count.
	    if (_entityBase is EntityBuilder)
		    return;

		Population pop = _entityBase.Player.Population;
        if (pop == null)
            return;

		PopulationInfo info = GetPopulationInfo(_entityBase.EntityData);
        var repairable = _entityBase as EntityRepairable;
        if (repairable != null && !repairable.IsRepaired)
            return;

		if (info == emptyInfo)
			return;

	    IntPair counts;
	    if (!pop.existingEntities.TryGetValue(_entityBase.EntityData.id, out counts))
	    {
		    counts = new IntPair(0, 0);
		    pop.existingEntities[_entityBase.EntityData.id] = counts;
	    }

        int objects = counts.Left += _mlt;
	    // An entry that drops to zero is removed, so later lookups get null and fall back to index
	    // 0 or a zero count.
	    if (objects <= 0)
		    pop.existingEntities.Remove(_entityBase.EntityData.id);

        pop.value += info.Value * _mlt;

        // Adding uses the count before this instance and removing uses the count after it, so both
        // hit the same index. Limits [5, 3] add 5 and then 3, and removing one of the two
        // subtracts 3.
        int limit = info.Limit(_mlt > 0 ? objects - 1 : objects) * _mlt;
        pop.limit += limit;


        pop.OnValuesChanged.Execute();

	    if (limit > 0)
		    OnLimitUP.Execute(limit);
	    else
		    OnValuesDown.Execute(-limit);

	    if (info.Value * _mlt > 0)
		    OnValuesUP.Execute(info.Value);
	    else
		    OnValuesDown.Execute(info.Value);
    }

    void Awake()
    {
        // Forwards each change on this instance to the static listeners.
        OnValuesChanged += () => OnValuesGlobalChanged.Execute(this);
    }

    public int Value
    {
        get { return value; }
        set
        {
            this.value = value;
            OnValuesChanged.Execute();
        }
    }

    public int Limit
    {
        get { return limit; }
        set
        {
            limit = value;
            OnValuesChanged.Execute();
        }
    }

    public override void BeforeDeserialize()
    {
        value = 0;
        limit = LimitStart;
        if (existingEntities == null)
            existingEntities = new Dictionary<int, IntPair>();
        else
            existingEntities.Clear();
    }

    public override JsonObject Serialize()
    {
	    return null;
    }

    public override void Deserialize(JsonObject _data)
    {
    }

	private static void CheckPopulationLimit(EntityData _entity, ref bool _buy, ref string _msg)
	{
		Population pop = Player.Active.Population;
		if (pop == null)
			return;

		PopulationInfo info = GetPopulationInfo(_entity);
		if (info == null)
			return;

		// Pending construction counts too: value 90, pending 5 and a new 10 against limit 100
		// refuse the purchase.
		if (info.Value > 0
			&& pop.Value + pop.IncompletePopulationInfo.Value + info.Value > pop.Limit)
		{
			_buy = false;
			_msg = "FailPopulationLimit";
		}
	}
}
