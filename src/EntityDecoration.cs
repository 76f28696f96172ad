/*
 * Reads the entity's "coins" filter value as hundredths, so a stored 25 becomes a CoinBonus of
 * 0.25.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityDecoration : EntityBase
{
    public float CoinBonus { get; private set; }

    protected override void Init()
    {
        base.Init();
        FilterValuesLocalData filter = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(EntityData);
        CoinBonus = (float)filter.GetValue<short>("coins", 0) / 100;
    }
}
