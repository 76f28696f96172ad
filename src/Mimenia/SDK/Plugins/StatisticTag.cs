namespace Mimenia.SDK.Plugins
{
    /// <summary>
    /// Why items were added or removed; passed with every item change for the statistics.
    /// Both spellings of some reasons are in use and kept.
    /// </summary>
    public enum StatisticTag
    {
        QUEST,
        Quest,
        QuestComplete,
        RECIPE,
        RECIPE_SPEEDUP,
        REPAIR,
        CHAMPION_RESPAWN,
        CurrencySpend_PaymentyForSpeedUp,
        SpendGems_SpeedUp,
        SPEED_UP_DELIVERY,
        CourseCall,
        JOBBOOST,
        SLOTBUY,
        ServeOrder,
        car_quest,
        TIME,
        FestivalBuy,
        FestivalSell,
        FestivalReward,
        ReRollFestItems,
        Trade_Sell_Item,
        SHOP_BUY,
        ForCutscene,
        FERTILE_SOIL,
        StorageConversion,
        GarbageOut,
        MONSTER_FEED,
        TUTORIAL,
        BufferBuy,
        DIRECT_FOLLOW,
        BONUS,
        Bonus
    }
}
