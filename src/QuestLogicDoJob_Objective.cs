/*
 * Objective data for a job quest. It picks how many actions are needed from the number of the
 * player's entities of a category or type, plus a random extra, and it keeps progress and the
 * chosen entity type. Count, Progress and the type id are saved and loaded under the short keys
 * "c", "p" and "e". Only the type overload of Generate records EntityType.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Entities.Data;
using UnityEngine;

/// <summary>
/// Логика квеста поход с сущностью
/// </summary>
[Serializable]
public class QuestLogicDoJob_Objective : Objective
{
    [Tooltip("Коэффициент, показывающий процент от текущего количества зданий нужного типа с которыми требуется провести действия." +
             "Т.е. 1.0 - Это значит, что действие нужно произвести 1.0 * Количество зданий раз.")]
    public float Koef;
    [NonSerialized]
    public int Count;
    [NonSerialized]
    public int Progress;
    [NonSerialized]
    public EntityData EntityType;

    [Tooltip("Минимальное количесто дполнительно требуемых кликов.")]
    public int MinAdd = 1;
    [Tooltip("Максимальное количесто дполнительно требуемых кликов.")]
    public int MaxAdd = 3;

    /// <summary>
    /// Generate the specified _category.
    /// </summary>
    /// <param name="_category">Category.</param>
    public void Generate(EntityCategory _category)
    {
        List<EntityBase> entities = Player.Current.Entities.GetEntities(_category);
        // Example: 4 entities, Koef 0.5, MinAdd 1 and MaxAdd 3 give ceil(2.0) = 2 plus a random
        // 1..3, so Count is 3 to 5. The int Random.Range excludes its upper bound, hence MaxAdd +
        // 1. Max keeps Count at least 1 even if MinAdd is zero or negative.
        Count = Mathf.Max(1, Mathf.CeilToInt(entities.Count * Koef) + UnityEngine.Random.Range(MinAdd, MaxAdd + 1));
    }
		/// <summary>
		/// Generate the specified _type.
		/// </summary>
		/// <param name="_type">Type.</param>
    public void Generate(EntityData _type)
    {
        // A null type leaves Count, Progress and EntityType as they were.
        if (_type == null) return;
        EntityType = _type;
		// If Koef is zero or below, the entity count is ignored and only the random extra sets
		// Count, which is still at least 1.
		if (Koef > 0f)
		{
			List<EntityBase> entities = Player.Current.Entities.GetEntities(_type);
			Count = Mathf.Max(1, Mathf.CeilToInt(entities.Count * Koef) + UnityEngine.Random.Range(MinAdd, MaxAdd + 1));
		}
		else
		{
			Count = Mathf.Max(1, UnityEngine.Random.Range(MinAdd, MaxAdd + 1));
		}
    }
    public override JsonObject Serialize()
    {
        JsonObject json = base.Serialize();
        json["c"] = Count;
        json["p"] = Progress;

		// The type id is written only when a type was chosen, so the category overload saves no
		// "e" key.
		if (EntityType != null) json["e"] = EntityType.id;

        return json;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        JSONHelper.Get(_data, "c", ref Count);
        JSONHelper.Get(_data, "p", ref Progress);
        // A missing "e" key gives -1, and that value is passed to the entity database indexer as
        // the id.
        EntityType = EntityDatabase.instance[JSONHelper.Get(_data, "e", -1)];
    }
}
