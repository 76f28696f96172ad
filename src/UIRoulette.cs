/*
 * Roulette window with a ring of blinking lights and a physics-driven wheel. Awake takes the hinge
 * from roll and builds the lights once. Update recolors the lights every quarter second and
 * watches the roller's angular velocity to detect when a spin ends. The roller coroutine sets the
 * shared rolling flag and runs the hinge motor for one second. StopRolling clears the flag, zeroes
 * the velocity and calls ReFillPrizes. TryClose refuses to close while rolling is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Tools;
using Mimenia.SDK.GUI;
using Mimenia.SDK.BalanceControl;
using Mimenia.SDK.Analytic;
using Mimenia.SDK.Items;
using Mimenia.SDK.VideoAd;
using UnityEngine.Events;

public class UIRoulette : WindowBase
{
    [SerializeField]
    private Color[] colors;
    [SerializeField]
    private RectTransform detector;
    public Image pointImage;

    private Image[] pointImages;
    public Transform roll;

    public Rigidbody2D rollerCircle;
    public Text muxText;

    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button rollButton;
    [SerializeField]
    private Button rollButton2;
    
    /// <summary>
    /// This flag is static, so every UIRoulette shares it. It starts true, and OnOpen sets it to
    /// false.
    /// </summary>
    public static bool rolling = true;

    private HingeJoint2D hinge;
    public Mimenia.SDK.GUI.UILocale extraBtnText;
    
    private float blinkTimer;
    private int colorShift;
    
    /// <summary>
    /// Set once the wheel has passed the arming speed during a spin. StopRolling clears it.
    /// </summary>
    private bool _armed;
    
    public UIRoulette()
    {
    }
    
    /// <summary>
    /// Runs its body only once, because pointImages is non-null afterwards. The template pointImage
    /// becomes the first light and clones make up the rest. Each light sits on a circle whose
    /// radius is the template's distance from the anchor origin.
    /// </summary>
    private void ReGenPoints()
    {
        if (pointImages == null)
        {
            Vector2 pos = pointImage.rectTransform.anchoredPosition;

            float radius = pos.magnitude;

            pointImages = new Image[24];
            Image light = null;

            int index = 0;
            // i runs over 33 values, from 32 down to 0. Skipping the nine multiples of 4 leaves
            // 24, which fills the array exactly. Each step is PI/16, or 11.25 degrees, so a gap is
            // left at every fourth slot.
            for (int i = 32; i >= 0;i--)
            {
                if (i % 4 == 0) continue;
                
                if (light == null)
                {
                    light = pointImage;
                }
                else
                {
                    GameObject copy = Instantiate(pointImage.gameObject);
                    light = copy.GetComponent<Image>();
                }

                // Setting parent keeps the world transform, so the local scale is reset to one
                // before the light is placed.
                light.transform.parent = roll;
                light.transform.localScale = Vector3.one;
                // Sin for x and Cos for y put i = 0 at the top, keeping the template's radius; i
                // = 8, for example, sits at (radius, 0).
                light.rectTransform.anchoredPosition  = new Vector2(Mathf.Sin(i * Mathf.PI / 16) * radius, Mathf.Cos(i * Mathf.PI / 16) * radius);
                pointImages[index] = light;
                index++;
            }
        }
    }

    /// <summary>
    /// Does its work only every 0.25 s. blinkTimer counts down, and once it drops below zero it is
    /// reloaded and the body runs; otherwise the method returns early. Spin-end detection is
    /// therefore also checked only four times a second.
    /// </summary>
    private void Update()
    {
        blinkTimer -= Time.deltaTime;

        if (blinkTimer < 0)
            blinkTimer = 0.25f;
        else
            return;

        colorShift++;

        if (colorShift > 3)
            colorShift = 0;

        // colors needs at least 4 entries. Shifting colorShift by one each tick makes the pattern appear
        // to run round the rim.
        for(int i = 0; i < pointImages.Length; i++)
            pointImages[i].color = colors[(colorShift+i) % 4];
        

        if (rolling)
        {
            // Two phases. The spin is armed only once the speed has passed 100 in either direction,
            // so the zero speed before the wheel spins up does not end it at once.
            if (_armed)
            {
                // The comparison is with exact zero, so a spin ends only when the physics engine
                // has fully stopped the body, not just slowed it. Example: a speed of -150 arms
                // the spin, and a later reading of 0 calls StopRolling.
                if (rollerCircle.angularVelocity == 0)
                {
                    StopRolling();
                }
            }
            else if(rollerCircle.angularVelocity > 100 || rollerCircle.angularVelocity < -100)
            {
                _armed = true;
            }
        }
    }

    /// <summary>
    /// The window can't be closed while a spin is in progress.
    /// </summary>
    protected override bool TryClose()
    {
        return !rolling;
    }

    private void StopRolling()
    {
        rolling = false;
        _armed = false;
        
        // Zeroing the velocity stops the wheel where it is once the spin has ended.
        rollerCircle.angularVelocity = 0;
        
        ReFillPrizes(false);
    }

    protected override void Awake()
    {
        base.Awake();
        hinge = roll.GetComponent<HingeJoint2D>();
        ReGenPoints();
    }

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });
        
        rollButton.onClick.AddListener(doRoll);
        rollButton2.onClick.AddListener(doRoll);

        // Each opening turns off the motor and clears the flag, so the window starts idle.
        hinge.useMotor = false;
        
        rolling = false;
    }
    
    #region RUN
    private void ReFillPrizes(bool change = true)
    {
    }
    #endregion
    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();
        rollButton.onClick.RemoveAllListeners();
        rollButton2.onClick.RemoveAllListeners();
    }

    public void LoadData()
    {
        Open();
    }

    private void doRoll()
    {
    }

    /// <summary>
    /// rolling is set before the motor starts. After one second the motor is switched off and the
    /// wheel coasts until Update sees it stop.
    /// </summary>
    private IEnumerator roller()
    {
        rolling = true;

        hinge.useMotor = true;

        yield return new WaitForSeconds(1);

        hinge.useMotor = false;
    }

    /// <summary>
    /// Gets the window from the GUI manager and opens it through LoadData.
    /// </summary>
    public static void Show()
    {
        GUIManager.Instance.GetWindow<UIRoulette>().LoadData();
    }
}
