// Production, speed-up, hints and bubbles, and the storage window, played as typed commands on the opening city.
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Items and Bakery are looked up on Player.Current at each use, so they follow a reloaded player;
/// Bakery is taken to be the first Factory entity.
/// </summary>
public class ProductionTests : GameTest
{
    const int Wheat = 10, Flour = 11, Bread = 12, Bricks = 20;
    /// <summary>
    /// Recipe names the first recipe slot; appending "1" or "2" names the later ones.
    /// </summary>
    const string Recipe = "GUI/UIProduceInterface/RecieptItems/DragItemPrefab";

    static PlayerItems Items => Player.Current.Items;
    static EntityProducer Bakery => (EntityProducer)Player.Current.Entities.GetEntities(EntityCategory.Factory)[0];

    [Fact]
    public void DraggingARecipeOntoTheBakeryPaysItsWheatAndTheBasketCollectsTheFlour()
    {
        FinishTutorial();
        Type("tap Bakery#27");
        var window = Type("show GUI/UIProduceInterface/RecieptItems");
        // Flour (level 1) first and open; the level-2 and level-3 recipes after it, showing the level they need.
        Assert.Contains("DragItemPrefab2", window);
        // Only the first recipe has no needLevelText; the second demands level 2.
        Assert.DoesNotContain("needLevelText", Type("show " + Recipe));
        Assert.Contains("needLevelText \"2\"", Type("show " + Recipe + "1"));

        Type("drag " + Recipe + " Bakery#27");
        // Starting the flour job spends 2 wheat.
        Assert.Equal(3 - 2, Items.ItemCount(Wheat));   // 3 left by the tutorial's flour
        Assert.True(Bakery.IsWorking());

        // The 31 seconds outlast the job. Tapping the now ready bakery and dragging the recipe
        // again collects the flour rather than starting a second job, which the idle check
        // confirms.
        Type("wait 31");
        Type("tap Bakery#27");
        Type("drag " + Recipe + " Bakery#27");
        // The tutorial's one flour plus the one just collected makes 2.
        Assert.Equal(2, Items.ItemCount(Flour));
        Assert.True(Bakery.IsIdle());
        Assert.Empty(Runtime.Errors);
    }

    // The wheat field's one recipe is sown for its coins, and its basket brings the harvest into storage.
    [Fact]
    public void TheWheatFieldIsSownForCoinsAndItsHarvestLandsInStorage()
    {
        FinishTutorial();
        int coins = Items.ItemCount(Items.Coins.id);
        Type("tap WheatFarm#29");
        Type("drag " + Recipe + " WheatFarm#29");
        // Sowing the field costs 5 coins.
        Assert.Equal(coins - 5, Items.ItemCount(Items.Coins.id));
        Type("wait 21");
        Type("tap WheatFarm#29");
        Type("drag " + Recipe + " WheatFarm#29");
        // The tutorial's 3 wheat plus a harvest of 2.
        Assert.Equal(3 + 2, Items.ItemCount(Wheat));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void DraggingTheBreadStartsTheBreadAndBuysItsMissingMilk()
    {
        FinishTutorial();
        // The same 60 experience reaches level 2, where the bread recipe opens. The level-up
        // window has to be closed first so the tap lands on the bakery.
        Items.AddItem(Items.Experience.id, 60, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Type("wait 2");
        Type("click GUI/UILevelUpInterface/closeButton");
        Type("tap Bakery#27");
        Type("drag " + Recipe + "1 Bakery#27");   // bread: a flour (the tutorial's) and a milk, which is bought
        // The need-resources window's OK buys the missing milk and starts the bread job.
        Type("click GUI/UINeedResourcesInterface/okButton");
        Assert.Equal(Bread, Bakery.jobs.GetCurrentJob().ItemId);
        // The tutorial's flour is used up, while the 3 wheat stay untouched because bread takes no
        // wheat.
        Assert.Equal(0, Items.ItemCount(Flour));
        Assert.Equal(3, Items.ItemCount(Wheat));
    }

    [Fact]
    public void GemsFinishTheJobAtOnceAndTooFewOpenTheGemBank()
    {
        FinishTutorial();
        Type("tap Bakery#27");
        Type("drag " + Recipe + " Bakery#27");
        Type("tap Bakery#27");
        var progress = Type("show GUI/UIProgressInterface");
        // The shown time may be 30s or anything from 20s to 29s, depending on how far the job has
        // run when the window is read.
        Assert.Matches("timeText \"(30|2\\d)s\"", progress);
        Assert.Contains("priceText \"" + GamePricing.SpeedUpPrice(Bakery.jobs.GetCurrentJob()) + "\"", progress);

        Type("click GUI/UIProgressInterface/speedUpButton");
        // 25 starting gems, less one for the tutorial's speed-up and one for this one, leave 23.
        Assert.Equal(23, Items.ItemCount(Items.Gems.id)); // one more went into the tutorial's speed-up
        Assert.True(Bakery.IsReady());

        Type("tap Bakery#27");
        Type("drag " + Recipe + " Bakery#27");
        // The 2 wheat given back let the following drag start another job.
        Items.AddItem(Wheat, 2, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);   // what the tutorial's flour took
        Type("tap Bakery#27");
        Type("drag " + Recipe + " Bakery#27");
        // Removing all 23 gems leaves none. The speed-up then opens the gem bank instead, and the
        // job keeps working.
        Items.RemoveItem(Items.Gems.id, 23, null, StatisticTag.QUEST);
        Type("tap Bakery#27");
        Type("click GUI/UIProgressInterface/speedUpButton");
        Assert.True(Bakery.IsWorking());
        Assert.Contains("UIBank", Type("show GUI"));
    }

    [Fact]
    public void AReadyBakeryShowsItsDropBubbleAndAMaterialsHintOpensTheShopOnItsProducer()
    {
        FinishTutorial();
        Type("tap Bakery#27");
        Type("drag " + Recipe + " Bakery#27");
        Type("wait 31");
        Assert.Contains("BubbleDropPrefab", Type("show Player/Bakery#27"));

        Type("tap Storage#21");
        Type("click GUI/UINewStorage/extendButton");
        // The second buy item in the extend window is bricks; its hint names the producer, and
        // ShowButton opens the shop on the factories tab.
        Type("click GUI/UIExtendStorageInterface/items/container/BuyItemPrefab1/ImageButton");
        var hint = Type("show GUI/UIItemHInt");
        Assert.Contains("titleText \"Bricks\"", hint);
        Assert.Contains("descriptionText \"Made in: Sawmill\"", hint);
        Type("click GUI/UIItemHInt/ShowButton");
        Assert.Contains("titleText \"Factories\"", Type("show GUI/ShopWindow"));
    }

    [Fact]
    public void TheStorageWindowCountsTheGoodsAndExtendingItBuysTheMissingMaterialsForGems()
    {
        FinishTutorial();
        Type("tap Storage#21");
        var storage = Type("show GUI/UINewStorage");
        Assert.Contains("nameText \"Materials\"", storage);
        Assert.Contains("countText \"5\"", storage);
        // Nine goods are held against the storage's 50 places.
        Assert.Contains("count \"9/50\"", storage);      // 3 wheat, 1 flour (the tutorial's), 5 wood

        Assert.Equal("storage0", StorageSprite());
        Type("click GUI/UINewStorage/extendButton");
        Assert.Contains("text \"Extend the storage to 75\"", Type("show GUI/UIExtendStorageInterface"));
        Type("click GUI/UIExtendStorageInterface/extendButton");
        Type("click GUI/UINeedResourcesInterface/okButton");
        // The size becomes 75 and the storage sprite moves to its next level. Bricks end at 0 and
        // gems fall below 25, because the missing materials were bought with gems.
        Assert.Equal(75, Items.Size);
        Assert.Equal("storage1", StorageSprite());                  // the storage building shows its new level
        Assert.Equal(505, Items.ItemCount(Items.Coins.id));
        Assert.Equal(0, Items.ItemCount(Bricks));
        Assert.True(Items.ItemCount(Items.Gems.id) < 25);
    }

    /// <summary>
    /// The null-conditional access yields null when the building has no SpriteRenderer or no
    /// sprite, so a missing sprite fails the equality check instead of throwing.
    /// </summary>
    static string StorageSprite() => UnityEngine.GameObject.Find("Storage#21").GetComponent<UnityEngine.SpriteRenderer>()?.sprite?.name;

    [Fact]
    public void TheRecipePriceFormulaCountsTheComponentPrice()
    {
        // Category 1's price expression is evaluated with T=150 and L=1. Raising the component
        // price C from 0 to 10 must raise the result by exactly 10, to three decimals, so C enters
        // the formula with a weight of one.
        var formula = ItemDatabase.instance.categorySettings[1].PriceExpression;
        float Price(double c) => formula.Evaluate(new Expression.Arg("C", c), new Expression.Arg("T", 150), new Expression.Arg("L", 1));
        Assert.Equal(10f, Price(10) - Price(0), 3);
        Assert.Empty(Runtime.Errors);
    }
}
