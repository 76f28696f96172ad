using Extensions = Mimenia.SDK.Extensions;
using ComponentMapObjectData = Mimenia.SDK.Entities.ComponentMapObjectData;

public class EntityStaticUnblocked : EntityStatic
{
    protected override void Init()
    {
        base.Init();

        if (Map != null)
        {
            var area = AreaManager.FindArea(ViewObjectPosition);
            if (area == null)
                return;

            Map.IsClickableSet(this, true);
            Map.OnSelectFirst += (bool _isCurrent) =>
            {
                // Selection is intercepted with a level hint when the area is locked above the
                // player level, or on another player's map.
                if ((Player.level < area.Level && !area.Unlocked) || !_isCurrent)
                {
                    SoaringText.instance.Init(area.Level);
                    return true;
                }
                return false;
            };
        }
    }
}
