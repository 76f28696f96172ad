/*
 * Holds two inspector-set references, read-only at runtime: an entity whose construction is
 * required and an item to hand out, as the tooltips state.
 */
using UnityEngine;

public class FairySettings : MonoBehaviour
{
    [Tooltip("Требует постройку здания")]
    [SerializeField] private EntityData requieredEntity;
    [Tooltip("Отдает айтем")]
    [SerializeField] private ItemData spawnItem;

    public EntityData RequieredEntity
    {
        get { return requieredEntity; }
    }

    public ItemData SpawnItem
    {
        get { return spawnItem; }
    }
}
