/*
 * Shows a storage building's sprite for its owner's storage level. The sprite is set at Init and
 * refreshed by the global upgrade event, which is filtered to this store's owner while the
 * component is enabled.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using System.Collections.Generic;
using UnityEngine;

public class Store : MonoBehaviour, IEntityView
{
    private Player owner;

    private SpriteRenderer spriteRenderer;
    [Tooltip("Изображение склада на полученном уровне")]
    [SerializeField]
    public List<StorageUpgradeSprite> StorageUpgradeSprites = new List<StorageUpgradeSprite>();

    [System.Serializable]
    public class StorageUpgradeSprite
    {
        public int Level;
        public Sprite StorageSprite;
    }

    void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    public void Init(EntityBase _base, EntityData _data)
    {
        owner = _base != null ? _base.Player : null;
        if (owner != null)
        {
            UpdateImages(owner.Items.StorageLevel);
        }
    }

    private void OnEnable()
    {
        PlayerItems.OnStorageUpgraded += UpdateImages;
    }

    private void OnDisable()
    {
        PlayerItems.OnStorageUpgraded -= UpdateImages;
    }

    private void UpdateImages(Player _player, int _level)
    {
        if (owner == _player)
            UpdateImages(_level);
    }

    /// <summary>
    /// Scans the list from the end and uses the first entry whose Level is at or below _level, so
    /// with an ascending list the highest reached level wins: with levels 1, 3 and 5 and a _level
    /// of 4, the level-3 sprite is chosen. If no entry qualifies, the sprite is left unchanged.
    /// </summary>
    public void UpdateImages(int _level)
    {
        if (spriteRenderer == null)
            return;
        for (int i = StorageUpgradeSprites.Count - 1; i >= 0; i--)
        {
            StorageUpgradeSprite sprite = StorageUpgradeSprites[i];
            if (_level < sprite.Level)
                continue;
            spriteRenderer.sprite = sprite.StorageSprite;
            return;
        }
    }
}
