/*
 * A population hint window that, when opened, shows the city name if a billboard exists, the
 * current and maximum population, and a warning state once the limit is reached. Awake stores the
 * instance in a static field.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;



public class UIHintInterface : WindowBase
{
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    RectTransform hintTransform;
    [SerializeField]
    Transform hintBG;
    [SerializeField]
    Text currentCountText;
    [SerializeField]
    Text maxCountText;
    [SerializeField]
    Text attentionText;
    [SerializeField]
    SpriteToggle attentionImage;

    public static UIHintInterface Instance;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public void Init()
    {
        // With no current player, the error is logged and the window closes without filling any
        // text.
        if (Player.Current == null)
        {
            Debug.LogError("Player.Current");
            Close();
            return;
        }
        if (CityBillboard.Instance != null)
        {
            titleText.text = CityBillboard.Instance.CityName;
            titleText.enabled = true;

        }
        else
            titleText.enabled = false;
        // The current count includes incomplete population; 8 plus 2 against a limit of 10 shows
        // the warning, since the check is greater or equal.
        int currentCount = Player.Current.Population.Value + Player.Current.Population.IncompletePopulationInfo.Value;
        int maxCount = Player.Current.Population.Limit;

        currentCountText.text = currentCount.ToString();
        maxCountText.text = maxCount.ToString();
        bool attention = currentCount >= maxCount;
        attentionImage.Active = attention;
        attentionText.text = attention ? Language.Get("attention_text_people") : Language.Get("default_text_people");
    }

    public override void OnOpen()
    {
        Init();
    }
}
