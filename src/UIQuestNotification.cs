using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// Pop-up announcing a newly available quest with its quest giver; clicking it begins the pending
/// quest.
/// </summary>
public class UIQuestNotification : MonoBehaviour, IPointerClickHandler
{
    public Transform Panel;
    public GameObject ShineEffect;
    private Animator currentAnimator;
    public static UIQuestNotification Instance;

    /// <summary>
    /// Static pool keyed by prefab or sprite, so each giver is built once and reused across opens.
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
        StopAllCoroutines();
        HideMobPrefabs();
        Quest = null;
        currentPrefab = null;
        Panel.gameObject.SetActive(false);
    }

    private bool CanShow
    {
        // Bit 1 of the camera restrictions blocks the pop-up, as does any open or queued window or
        // a non-current player.
        get { return Mimenia.SDK.Player.Active.IsCurrent() && ((int) GameCamera.GetRestrictions() & 1) <= 0 && !GUIManager.Instance.AnyWindowsOpened(false) && !GUIManager.Instance.AnyInQueue(); }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        var isquest = Quest != null;
        // HideAll clears Quest, so whether a quest was pending is read first.
        HideAll();
        if (!isquest) return;
        Quest = null;
        Mimenia.SDK.Player.Current.Quests.QuestPendingBegin();
    }

    private void OnQuestPending(QuestData obj)
    {
        StopAllCoroutines();
        // The first pending quest waits one second before it appears; a later one replaces it at
        // once.
        if(Quest == null)
            StartCoroutine(WaitPend(obj));
        else
            PendQuest(obj);
    }

    private void HideAll(Mimenia.SDK.Player _player, bool _b)
    {
        HideAll();
    }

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
        if (currentPrefab != null)
        {
            // Scales from 0.1 to 1.1 and back to 1 over 0.4 s, a short pop-in overshoot.
            TweenScaleMulti.Begin(currentPrefab, 0.4f, Vector3.one * 100f, new Vector3[] {Vector3.one*0.1f, Vector3.one*1.1f, Vector3.one});
            TweenScaleMulti.Begin(ShineEffect, 3f, Vector3.one, new Vector3[] {Vector3.one * 0.1f, Vector3.one * 3f, Vector3.one* 3f, Vector3.one * 3f, Vector3.one * 1.2f});
        }
    }

    private void GUIManager_OnWindowClosed(WindowBase obj = null)
    {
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
        // The quest is stored even if it can't show yet; a later window close brings the panel up.
        Panel.gameObject.SetActive(CanShow);
        HideMobPrefabs();
        var cust = Quest.GiverPrefab;
        if (cust != null)
        {
            ShowPrefab(cust);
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
        var t = _object.GetComponent<T>();
        if (t != null)
        {
            t.enabled = false;
        }
    }

    private GameObject GetMobPrefab(GameObject _prefab)
    {
        GameObject c;
        if (Pool.TryGetValue(_prefab, out c))
        { return c;}
        

        c = Instantiate(_prefab);
        c.SetActive(false);
        c.name = c.name.Replace("(Clone)", string.Empty);
        Pool.Add(_prefab, c);
        DeactivateBehaviour<UnitAppearance>(c);
        DeactivateBehaviour<Billboard>(c);
        DeactivateBehaviour<Unit>(c);
        DeactivateBehaviour<ClickerObject>(c);

        // Colliders are destroyed, not disabled, so the pooled copy never takes scene clicks.
        foreach (var collider in c.GetComponents<Collider>())
        {
            Destroy(collider);
        }
        c.gameObject.layer = 5;
        c.transform.SetParent(Panel);

        Transform[] all = c.GetComponentsInChildren<Transform>(true);
        c.layer = 5;
        foreach (Transform child in all)
        {
            child.gameObject.layer = 5;
        }

        c.transform.localPosition = Vector3.zero;
        // Scaled by 100 so a world-sized model is visible on the UI panel.
        c.transform.localScale = Vector3.one * 100f;
        c.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
        return c;
    }

    private GameObject GetMobPrefab(Sprite _image)
    {
        GameObject c;
        if (Pool.TryGetValue((object)_image, out c))
        { return c; }
        c = new GameObject(_image.name);
        c.SetActive(false);
        Pool.Add(_image, c);
        c.gameObject.layer = 5;
        c.transform.SetParent(Panel, false);

        c.transform.localPosition = Vector3.zero;
        c.transform.localScale = Vector3.one * 100f;

        // The image is built under the panel first so SetNativeSize and the anchors work in UI
        // space, then moved under the holder keeping its world placement.
        GameObject n = new GameObject("img");
        n.transform.SetParent(Panel.transform, false);
        var img = n.AddComponent<Image>();
        img.sprite = _image;
        img.SetNativeSize();

        var rt = (RectTransform)n.transform;
        rt.localPosition = Vector3.zero;
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0f);
        rt.localScale = Vector3.one;
        rt.rotation = new Quaternion(0f, 0f, 0f, 0f);
        n.transform.SetParent(c.transform, true);

        return c;
    }

    private void StartClickerAnim(GameObject _clicker)
    {
        var mA = _clicker.GetComponent<UnitAppearance>();
        PlayAppearance();
        var mobAnimStates = mA != null ? mA.IdleAnimationStates : new List<StringHashed>();
        var a = _clicker.GetComponentInChildren<Animator>();
        if (a != null)
        {
            StartAnim(a,mobAnimStates);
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
        // This also stops any pending one-second wait started for a quest.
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
            // Waits only for the part of the state not yet played: length 2 s at normalized time
            // 0.25 waits 1.5 s.
            yield return new WaitForSeconds(state.length * (1 - state.normalizedTime));
        }
    }

    IEnumerator UpdateClickerAnimation(SkeletonAnimation spine, List<StringHashed> idleAnimationStates)
    {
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
