/*
 * Settings window, plus two small helpers it uses. LanguageToggleButton switches a language button
 * between its chosen look and its idle look. SpriteToggle keeps a bool and an image whose sprite
 * follows it. UISettingsInterface binds most buttons once in Awake: close, system info, Facebook
 * login or logout, eleven language buttons, and sound and music. Each opening binds forum and help
 * again, and Init syncs the toggles and marks the current language. MakeReport builds a mailto
 * link for help requests.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Tools;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class LanguageToggleButton : MonoBehaviour
{
    [SerializeField]
    private GameObject okImage;
    [SerializeField]
    private GameObject activeText;
    [SerializeField]
    private GameObject passiveText;
    [SerializeField]
    private Image frameImage;

    /// <summary>
    /// Both branches set all four objects, so each call fully decides the look whatever it was
    /// before. The chosen look shows the check image and active text and hides the frame.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
        {
            okImage.SetActive(true);
            frameImage.enabled = false;
            passiveText.SetActive(false);
            activeText.SetActive(true);
        }
        else
        {
            okImage.SetActive(false);
            frameImage.enabled = true;
            activeText.SetActive(false);
            passiveText.SetActive(true);
        }
    }
}

public class SpriteToggle : MonoBehaviour
{
    [SerializeField]
    private Sprite activeSprite;
    [SerializeField]
    private Sprite passiveSprite;
    [SerializeField]
    private Image image;

    /// <summary>
    /// Starts true, but the image keeps its serialized sprite until Active is first assigned.
    /// </summary>
    private bool _isCheced = true;

    public bool Active
    {
        get { return _isCheced; }
        set
        { 
            _isCheced = value;
            image.sprite = value ? activeSprite : passiveSprite;
            // An image with no sprite for the new state is hidden entirely. For example, an empty
            // passiveSprite makes the image appear only when the toggle is active.
            image.gameObject.SetActive(image.sprite != null);
        }
    }
}

public class UISettingsInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private SpriteToggle soundButton;
    [SerializeField]
    private SpriteToggle musicButton;
    [SerializeField]
    private Button facebookButton;
    [SerializeField]
    private Button forumButton;
    [SerializeField]
    private Button helpButton;
    [SerializeField]
    private Button settingsButton;

    [SerializeField]
    private Button rusButton;
    [SerializeField]
    private Button engButton;
    [SerializeField]
    private Button deButton;
    [SerializeField]
    private Button korButton;
    [SerializeField]
    private Button frButton;
    [SerializeField]
    private Button jaButton;
    [SerializeField]
    private Button ptButton;
    [SerializeField]
    private Button chButton;
    [SerializeField]
    private Button itButton;
    [SerializeField]
    private Button esButton;
    [SerializeField]
    private Button thButton;

    [SerializeField]
    private Button infoButton;
    
    /// <summary>
    /// Read by the static MakeReport through the window instance that GUIManager returns.
    /// </summary>
    [SerializeField]
    private string helpEMail;

    /// <summary>
    /// Listeners added here are bound once for the window's lifetime. The forum and help listeners
    /// added in OnOpen are instead removed in OnClose.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });
        infoButton.onClick.AddListener(() =>
            Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UISystemInfo>().Show(Mimenia.SDK.Config.CurrentBundle.fullInfo));
        
        facebookButton.onClick.AddListener(() =>
        {
            // When Facebook is unavailable, Player.FBLevel is passed to SoaringText and the
            // handler returns without closing the window.
            if (!Player.FBAvailible)
            { 
                SoaringText.instance.Init(Player.FBLevel, 1f);
                return;
            }

            var toggle = facebookButton.GetComponent<SpriteToggle>();

            // A logout turns the toggle off at once. A login turns it on only inside the callback
            // passed to FacebookLogin.
            if (SocialManager.facebookLoggedIn)
            {
                SocialManager.FacebookLogout();
                toggle.Active = false;
            }
            else
            {
                SocialManager.FacebookLogin(() =>
                {
                    toggle.Active = true;
                });
            }
            // Reached in both branches, so the window closes right after the login or logout
            // request.
            Close();
        });
        // Each language button updates the marks with SwitchLanguage and then changes the game
        // language. The same pattern repeats for all eleven languages.
        engButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.EN);
            Language.SwitchLanguage(LanguageCode.EN);
        });

        rusButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.RU);
            Language.SwitchLanguage(LanguageCode.RU);
        });

        esButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.ES);
            Language.SwitchLanguage(LanguageCode.ES);
        });

        deButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.DE);
            Language.SwitchLanguage(LanguageCode.DE);
        });

        korButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.KO);
            Language.SwitchLanguage(LanguageCode.KO);
        });

        frButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.FR);
            Language.SwitchLanguage(LanguageCode.FR);
        });

        jaButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.JA);
            Language.SwitchLanguage(LanguageCode.JA);
        });

        ptButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.PT);
            Language.SwitchLanguage(LanguageCode.PT);
        });

        chButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.ZH);
            Language.SwitchLanguage(LanguageCode.ZH);
        });

        itButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.IT);
            Language.SwitchLanguage(LanguageCode.IT);
        });

        thButton.onClick.AddListener(() =>
        {
            SwitchLanguage(LanguageCode.TH);
            Language.SwitchLanguage(LanguageCode.TH);
        });
        soundButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The flag is flipped, then read back, so the toggle shows the state SoundManager
            // actually holds. The music handler below works the same way.
            SoundManager.ToggleSound(!SoundManager.sfx);
            soundButton.Active = SoundManager.sfx;
        });
        musicButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.ToggleMusic(!SoundManager.music);
            musicButton.Active = SoundManager.music;
        });
    }

    /// <summary>
    /// Opens the forum link from the current bundle configuration.
    /// </summary>
    private void Forums()
    {
        NativeTools.OpenURL(Mimenia.SDK.Config.BundleManager.forumLink);
    }

    /// <summary>
    /// Opens a fixed web page through NativeTools.
    /// </summary>
    private void OpenSettings()
    {
        NativeTools.OpenURL("http://mimenia.com/privacy.html");
    }

    #region Report

    /// <summary>
    /// Builds an email for support. The subject is "help to " plus the player's UserId. The body
    /// holds the localized report texts, the bundle info, any extra info and the raw string saved
    /// under "data_0". Subject and body are URL-escaped separately, while the address from
    /// helpEMail is inserted as is.
    /// </summary>
    public static void MakeReport(string _additionalInfo = null)
    {
        string subject   = StringUtils.EscapeURL("help to " + Player.Current.UserId);
        // PlayerPrefs.GetString returns an empty string for a missing key, so the report then
        // carries no saved data.
        string savedData = PlayerPrefs.GetString("data_0");
        string debugInfo = Language.Get("report_write") + "\r\n\r\n\r\n" + Language.Get("report_not_erase") + "\r\n\r\n" + Mimenia.SDK.Config.CurrentBundle.fullInfo + "\r\n\r\n";

        // A null argument adds nothing. An empty string still adds two line breaks.
        if(_additionalInfo != null)
        {
            debugInfo += _additionalInfo + "\r\n\r\n";
        }

        debugInfo += savedData + "\r\n";

        string body      = StringUtils.EscapeURL(debugInfo);

        string _mailto    = "mailto:" + GUIManager.Instance.GetWindow<UISettingsInterface>().helpEMail + "?subject=" + subject + "&body=" + body;

        NativeTools.OpenURL(_mailto);
    }

    #endregion

    /// <summary>
    /// Clears the mark on every language button, then sets the one matching code. The default case
    /// falls back to the English button, so any code without a button marks English.
    /// </summary>
    private void SwitchLanguage(LanguageCode code)
    {
        rusButton.GetComponent<LanguageToggleButton>().SetActive(false);
        engButton.GetComponent<LanguageToggleButton>().SetActive(false);
        esButton.GetComponent<LanguageToggleButton>().SetActive(false);
        korButton.GetComponent<LanguageToggleButton>().SetActive(false);
        deButton.GetComponent<LanguageToggleButton>().SetActive(false);
        frButton.GetComponent<LanguageToggleButton>().SetActive(false);
        jaButton.GetComponent<LanguageToggleButton>().SetActive(false);
        ptButton.GetComponent<LanguageToggleButton>().SetActive(false);
        chButton.GetComponent<LanguageToggleButton>().SetActive(false);
        itButton.GetComponent<LanguageToggleButton>().SetActive(false);
        thButton.GetComponent<LanguageToggleButton>().SetActive(false);

        switch (code)
        {
            case LanguageCode.RU:
                rusButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.EN:
                engButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.ES:
                esButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.DE:
                deButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.KO:
                korButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.FR:
                frButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.JA:
                jaButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.PT:
                ptButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.ZH:
                chButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.IT:
                itButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.TH:
                thButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;

            default:
                engButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Reads the current sound, music, language and Facebook login state, so the window shows them
    /// on each opening.
    /// </summary>
    private void Init()
    {
        soundButton.Active = SoundManager.sfx;
        musicButton.Active = SoundManager.music;
        SwitchLanguage(Language.CurrentLanguage);
        facebookButton.GetComponent<SpriteToggle>().Active = SocialManager.facebookLoggedIn;
    }

    #region Show/Close Functions
    /// <summary>
    /// Gets the window from the GUI manager and opens it.
    /// </summary>
    public static void Show()
    {
        Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UISettingsInterface>().Open();
    }

    public override void OnOpen()
    {
        SpriteToggle toggle = facebookButton.GetComponent<SpriteToggle>();
        toggle.Active = SocialManager.facebookLoggedIn;

        // Added on every opening and removed in OnClose, so the listeners don't pile up across
        // openings.
        forumButton.onClick.AddListener(Forums);
        helpButton.onClick.AddListener(() => MakeReport());

        Init();
    }

    public override void OnClose()
    {
        forumButton.onClick.RemoveAllListeners();
        helpButton.onClick.RemoveAllListeners();
        settingsButton.onClick.RemoveAllListeners();
    }
    #endregion
}
