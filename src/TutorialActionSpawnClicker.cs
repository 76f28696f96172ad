using UnityEngine;
using Mimenia.SDK.Tutorial;

public class TutorialActionSpawnClicker : TutorialAction {

    public const string Name = "Misc/SpawnClicker";
    
    public int ClickerAreaIndex = 0;
    [VectorPositioner]
    public Vector3[] Positions = new Vector3[0];

    protected override void Begin() {
        ClickerArea area = ClickerManager.Instance[ClickerAreaIndex];
        // привести количество на экране к требуемому
        if (area != null) {
            // This only adds clickers until the count matches Positions.Length; any extra clickers
            // are not removed and keep their places.
            for (int i = area.Existing.Count; i < Positions.Length; i++) area.Activate(true);
            // раставить по местам
            for (int i = Mathf.Min(area.Existing.Count, Positions.Length)-1; i >= 0; i--) { area.Existing[i].transform.position = Positions[i];}
        } else Debug.LogError("Area with index " + ClickerAreaIndex + "not found");

        Complete();
    }
	
}
