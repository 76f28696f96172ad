/*
 * Drops the configured item stack into the world at Position through ItemObject.Create and
 * completes immediately.
 */
using UnityEngine;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

public class TutorialActionSpawnItem : TutorialAction {

    public const string Name = "Misc/SpawnItem";

    public Item Item;
    [VectorPositioner]
    public Vector3 Position;
	
    /// <summary>
    /// Appends the item's data name and count only when both Item and Item.Data are set; otherwise
    /// it returns the base name.
    /// </summary>
    protected override string Autoname() {
        return base.Autoname()+ (Item != null && Item.Data != null ? " " + Item.Data.name + " x " + Item.Count : string.Empty);
    }
	
	#region Overrides of TutorialAction
    protected override void Begin() {
        ItemObject.Create(Item, Position);
        Complete();
    }
	#endregion
}
