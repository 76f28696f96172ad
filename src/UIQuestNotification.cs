/*
 * Pops up a panel announcing a pending quest, with the giver model animating inside it; clicking
 * the panel hides it and begins the pending quest. When no quest is shown, a pending event waits
 * one second before appearing; otherwise it replaces the shown quest at once. The panel stays
 * hidden while windows are open or queued, the camera restricts UI, or another player is active,
 * and it reappears with a scale tween when a closing window leaves these conditions clear. Giver
 * models live in a static pool keyed by prefab or sprite, so each is built once and only toggled
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIQuestNotification : MonoBehaviour, IPointerClickHandler
{
    public Transform Panel;
    public GameObject ShineEffect;
    private Animator currentAnimator;
    public static UIQuestNotification Instance;

    /// <summary>
    /// Static, so built models are shared across instances; each entry sits under the Panel of the
    /// instance that built it.
    /// </summary>
    private static readonly Dictionary<object, GameObject> Pool = new Dictionary<object, GameObject>();
    private GameObject currentPrefab;
    [NonSerialized]
    public QuestData Quest;

    private void Awake()
    {
        Instance = this;
        HideAll();
        CBQuestManager.OnQuestPending += OnQuestPending;
        Mimenia.SDK.Player.OnBeforeLoad += HideAll;
        TutorialBase.OnGlobalStartEvent += TutorialBaseOnOnGlobalStartEvent;
        GUIManager.OnWindowOpened += GUIManager_OnWindowOpened;
        GUIManager.OnWindowClosed += GUIManager_OnWindowClosed;
    }

    public void HideAll()
    {
        // Stops the pending delay and any idle loop, and disables every pooled model.
        StopAllCoroutines();
        HideMobPrefabs();
        Quest = null;
        currentPrefab = null;
        Panel.gameObject.SetActive(false);
    }

    private bool CanShow
    {
        // A UI restriction of the camera blocks the pop-up, as does any open or queued window or a
        // non-current player.
        get { return Mimenia.SDK.Player.Active.IsCurrent() && ((int) GameCamera.GetRestrictions() & (int)GameCamera.Restrictions.UI) <= 0 && !GUIManager.Instance.AnyWindowsOpened(false) && !GUIManager.Instance.AnyInQueue(); }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // Quest is read before HideAll clears it, so a click on an empty panel only hides it.
        var hadQuest = Quest != null;
        HideAll();
        if (!hadQuest) return;
        Quest = null;
        Mimenia.SDK.Player.Current.Quests.QuestPendingBegin();
    }

    private void OnQuestPending(QuestData obj)
    {
        // When no quest is shown, a new event restarts the one-second delay, so of quick
        // successive events only the last appears; otherwise the new quest replaces the shown one
        // immediately.
        StopAllCoroutines();
        if(Quest == null)
            StartCoroutine(WaitPend(obj));
        else
            PendQuest(obj);
    }

    private void HideAll(Mimenia.SDK.Player _player, bool _isFirstLoad)
    {
        HideAll();
    }

    /// <summary>
    /// A null window leaves the panel as it is, since only a real window without NoCloseallOnOpen
    /// hides it.
    /// </summary>
    private void TutorialBaseOnOnGlobalStartEvent(TutorialBase tutorialBase)
    {
        GUIManager_OnWindowOpened();
    }

    private void GUIManager_OnWindowOpened(WindowBase obj = null)
    {
        if (obj != null && !_WindowSettingsHelper.IsNoCloseallOnOpen(obj.Settings))
        {
            Panel.gameObject.SetActive(false);
        }
    }


    private void PlayAppearance()
    {
        // The tween runs only when a model is shown; the shine effect animates together with it.
        if (currentPrefab != null)
        {
            TweenScaleMulti.Begin(currentPrefab, 0.4f, Vector3.one * 100f, new Vector3[] {Vector3.one*0.1f, Vector3.one*1.1f, Vector3.one});
            TweenScaleMulti.Begin(ShineEffect, 3f, Vector3.one, new Vector3[] {Vector3.one * 0.1f, Vector3.one * 3f, Vector3.one* 3f, Vector3.one * 3f, Vector3.one * 1.2f});
        }
    }

    private void GUIManager_OnWindowClosed(WindowBase obj = null)
    {
        // Brings back a quest hidden by a window once showing is allowed; the activeSelf check
        // keeps the tween from replaying on a panel already visible.
        if (CanShow && Quest != null && !Panel.gameObject.activeSelf)
        {
            Panel.gameObject.SetActive(true);
            PlayAppearance();
        }
    }

    private IEnumerator WaitPend(QuestData questData)
    {
        yield return new WaitForSeconds(1.0f);
        PendQuest(questData);
    }

    private void PendQuest(QuestData obj)
    {
        if (obj == null)
        {
            return;
        }
        Quest = obj;
        // The quest is kept even when it can't show now, so a later window close can display it.
        Panel.gameObject.SetActive(CanShow);
        HideMobPrefabs();
        var giver = Quest.GiverPrefab;
        // Without a giver prefab, no model is shown on the panel.
        if (giver != null)
        {
            ShowPrefab(giver);
        }
    }

    #region Mobs

    private void HideMobPrefabs()
    {
        foreach (var mob in Pool.Values)
        {
            mob.SetActive(false);
        }
    }

    private void ShowPrefab(GameObject _prefab)
    {
        currentPrefab = GetMobPrefab(_prefab);
        currentPrefab.SetActive(true);
        StartClickerAnim(currentPrefab);
    }

    private void ShowPrefab(Sprite _image)
    {
        currentPrefab = GetMobPrefab(_image);
        currentPrefab.SetActive(true);
    }

    private void DeactivateBehaviour<T>(GameObject _object) where T : MonoBehaviour
    {
        var behaviour = _object.GetComponent<T>();
        if (behaviour != null)
        {
            behaviour.enabled = false;
        }
    }

    private GameObject GetMobPrefab(GameObject _prefab)
    {
        GameObject mob;
        // A pool hit returns the existing model. A miss builds one: it strips "(Clone)", disables
        // world behaviours, destroys root colliders, and moves the root and its children to the UI
        // layer under Panel at 100 times scale.
        if (Pool.TryGetValue(_prefab, out mob))
        { return mob;}
        

        mob = Instantiate(_prefab);
        mob.SetActive(false);
        mob.name = mob.name.Replace("(Clone)", string.Empty);
        Pool.Add(_prefab, mob);
        DeactivateBehaviour<UnitAppearance>(mob);
        DeactivateBehaviour<Billboard>(mob);
        DeactivateBehaviour<Unit>(mob);
        DeactivateBehaviour<ClickerObject>(mob);

        foreach (var collider in mob.GetComponents<Collider>())
        {
            Destroy(collider);
        }
        mob.gameObject.layer = LayersManager.uiLayer;
        mob.transform.SetParent(Panel);

        Transform[] all = mob.GetComponentsInChildren<Transform>(true);
        mob.layer = LayersManager.uiLayer;
        foreach (Transform child in all)
        {
            child.gameObject.layer = LayersManager.uiLayer;
        }

        mob.transform.localPosition = Vector3.zero;
        mob.transform.localScale = Vector3.one * 100f;
        mob.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
        return mob;
    }

    private GameObject GetMobPrefab(Sprite _image)
    {
        GameObject mob;
        if (Pool.TryGetValue(_image, out mob))
        { return mob; }
        // For a sprite, an empty holder is created under Panel. The Image is first built directly
        // under Panel, sized natively and centred, then moved into the holder, keeping its world
        // placement.
        mob = new GameObject(_image.name);
        mob.SetActive(false);
        Pool.Add(_image, mob);
        mob.gameObject.layer = LayersManager.uiLayer;
        mob.transform.SetParent(Panel, false);

        mob.transform.localPosition = Vector3.zero;
        mob.transform.localScale = Vector3.one * 100f;

        GameObject imageObject = new GameObject("img");
        imageObject.transform.SetParent(Panel.transform, false);
        var img = imageObject.AddComponent<Image>();
        img.sprite = _image;
        img.SetNativeSize();

        var rt = (RectTransform)imageObject.transform;
        rt.localPosition = Vector3.zero;
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0f);
        rt.localScale = Vector3.one;
        rt.rotation = new Quaternion(0f, 0f, 0f, 0f);
        imageObject.transform.SetParent(mob.transform, true);

        return mob;
    }

    private void StartClickerAnim(GameObject _clicker)
    {
        var appearance = _clicker.GetComponent<UnitAppearance>();
        PlayAppearance();
        var mobAnimStates = appearance != null ? appearance.IdleAnimationStates : new List<StringHashed>();
        // The Animator is searched on the root and its children; the spine path runs only when
        // there is none, and its loop needs at least one idle state.
        var animator = _clicker.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            StartAnim(animator,mobAnimStates);
        }
        else
        {
            SkeletonAnimation spine = _clicker.GetComponent<SkeletonAnimation>();
            if (spine != null && mobAnimStates.Count > 0)
            {
                StartCoroutine(UpdateClickerAnimation(spine, mobAnimStates));
            }
        }
    }
    

    private void StartAnim(Animator anim, List<StringHashed> _animations)
    {
        // Also stops any earlier idle loop or pending delay before starting the new loop.
        StopAllCoroutines();
        if(_animations.Count > 0)
            StartCoroutine(UpdateAnimation(anim, _animations));
        
    }

    IEnumerator UpdateAnimation(Animator mobAnimator, List<StringHashed> _animations)
    {
        while (true)
        {
            mobAnimator.Play(_animations.GetRandom().Hash);
            yield return null;
            var state = mobAnimator.GetCurrentAnimatorStateInfo(0);
            // Waits out the rest of the clip: a 2 s state at normalizedTime 0.1 waits 1.8 s.
            yield return new WaitForSeconds(state.length * (1 - state.normalizedTime));
        }
    }

    IEnumerator UpdateClickerAnimation(SkeletonAnimation spine, List<StringHashed> idleAnimationStates)
    {
        // Alternates a random idle state for 1.5 s with "stay_wait" for 8 s.
        while (true)
        {
            spine.AnimationName = (string)idleAnimationStates[UnityEngine.Random.Range(0, idleAnimationStates.Count)];
            yield return new WaitForSeconds(1.5f);
            spine.AnimationName = "stay_wait";
            yield return new WaitForSeconds(8f);
        }
    }
    #endregion    
}
