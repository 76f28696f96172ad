using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// ExecuteInEditMode makes the constructor and component hooks run in the editor too, so the static
/// instance is also set while editing scenes.
/// </summary>
[ExecuteInEditMode()]
public class Bubbles : MonoBehaviour
{
    /// <summary>
    ///     Префаб типа IconBubble, содержащий иконку внутри кнопки
    /// </summary>
    [Tooltip("Префаб типа IconBubble, содержащий иконку внутри кнопки"), Header("Prefabs")]
    public Transform BubbleIconPrefab;

    /// <summary>
    ///     Префаб типа ProgressBubble, содержащий прогрессбар
    /// </summary>
    [Tooltip("Префаб типа ProgressBubble, содержащий прогрессбар")]
    public Transform BubbleProgressPrefab;

    /// <summary>
    ///     Префаб типа IconBubble, содержащий иконку в качестве кнопки
    /// </summary>
    [Tooltip("Префаб типа IconBubble, содержащий иконку в качестве кнопки")]
    public Transform BubbleCustomButtonPrefab;

    /// <summary>
    ///     Префаб типа CoinsBubble, содержащий анимацию вращающейся монетки
    /// </summary>
    [Tooltip("Префаб типа CoinsBubble, содержащий анимацию вращающейся монетки")]
    public Transform CoinBubblePrefab;

    /// <summary>
    ///     Префаб типа CoinsBubble, содержащий анимацию вращающейся коробки
    /// </summary>
    [Tooltip("Префаб типа CoinsBubble, содержащий анимацию вращающейся коробки")]
    public Transform GoodsBubblePrefab;

    /// <summary>
    ///     Префаб типа CoinsBubble, содержащий анимацию Zzz
    /// </summary>
    [Tooltip("Префаб типа CoinsBubble, содержащий анимацию Zzz")]
    public Transform ZzzBubblePrefab;

    /// <summary>
    ///     Префаб со смайлом моба
    /// </summary>
    [Tooltip("Префаб со смайлом моба")]
    public Transform BubbleSmile;

    /// <summary>
    ///  Префаб со свечением
    /// </summary>
    [Tooltip("Префаб со свечением")]
    public Transform BubbleShinePrefab;

    /// <summary>
    /// Префаб с текстом
    /// </summary>
    [Tooltip("Префаб с текстом")]
    public Transform BubbleText;

    /// <summary>
    /// Префаб с картинкой и значением бонуса
    /// </summary>
    [Tooltip("Префаб с картинкой и значением бонуса")]
    public Transform BubbleItem;

    /// <summary>
    /// Префаб с рецептом
    /// </summary>
    [Tooltip("Префаб с рецептом")]
    public Transform BubbleReceipt;

    /// <summary>
    /// Префаб хинт
    /// </summary>
    [Tooltip("Префаб хинт")]
    public Transform BubbleHint;
    /// <summary>
    /// Префаб с дропом производства
    /// </summary>
    [Tooltip("Префаб с дропом производства")]
    public Transform BubbleDropPrefab;

    /// <summary>
    /// Indexed by the byte value of an Icons member in GetSprite, so the array order must match the
    /// enum order and cover every value used.
    /// </summary>
    [HideInInspector]
    public Sprite[] Icons = new Sprite[0];

    /// <summary>
    /// The static factories all read prefabs through this instance; the last Bubbles constructed
    /// wins, and nothing works before one exists.
    /// </summary>
    public Bubbles()
    {
        instance = this;
    }

    /// <summary>
    /// Default distance in ShowCustom: each bubble's offset vector is scaled by this, so the arc
    /// radius equals the spacing argument.
    /// </summary>
    private const float bubbleRadius = 3f;
    /// <summary>
    /// Angle between neighbouring bubbles in radians, 20 degrees (0.34906587 × 57.2957795 ≈ 20).
    /// </summary>
    private const float bubbleSpacing = 0.34906587f;

    private static Bubbles instance;
    /// <summary>
    /// Builds a hint bubble for a building; HouseHintBubble.Set may deactivate it at once if the
    /// entity has no producer or recipe.
    /// </summary>
    public static HouseHintBubble BHint(EntityView entity)
    {
        HouseHintBubble _bubble = MakeBubble<HouseHintBubble>(instance.BubbleHint);
        _bubble.Set(entity);
        return _bubble;
    }

    /// <summary>
    /// Создать пузырь с сообщением вида "+200%" и указанием картинки
    /// </summary>
    /// <param name="bonus"></param>
    /// <returns></returns>
    public static TextBubble BItem( float bonus, Icons icon )
    {
        // Uses the "+N%" layout; this overload does not subscribe to camera scrolling, unlike the
        // count overload.
        ItemBubble bubble = MakeBubble<ItemBubble>(instance.BubbleItem);
        bubble.Set( bonus, icon.GetSprite() );
        return bubble;
    }

    /// <summary>
    /// Создать пузырь с количеством и указанием картинки
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public static TextBubble BItem(int count, Sprite sprite)
    {
        // Count layout; ItemBubble.SetReciept also makes the bubble hide itself on the next camera
        // scroll.
        ItemBubble bubble = MakeBubble<ItemBubble>(instance.BubbleItem);
        bubble.SetReciept(count, sprite);
        return bubble;
    }

    /// <summary>
    /// Создать пузырь с количеством и указанием картинок
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public static TextBubble BReceipt(int count, Sprite coin, Sprite drop)
    {
        ReceiptBubble bubble = MakeBubble<ReceiptBubble>(instance.BubbleReceipt);
        bubble.Set(count, coin, drop);
        return bubble;
    }


    /// <summary>
    /// Создать пузырь с сообщением вида "+200%"
    /// </summary>
    /// <param name="bonus"></param>
    /// <returns></returns>
    public static TextBubble BText( float bonus )
    {
        TextBubble bubble = MakeBubble<TextBubble>( instance.BubbleText );
        bubble.Set(bonus);
        return bubble;
    }

    /// <summary>
    /// Создать пузырь с анимацией вращающейся монетки
    /// </summary>
    /// <returns></returns>
    public static CoinsBubble BCoin()
    {
        return MakeBubble<CoinsBubble>( instance.CoinBubblePrefab );
    }

    /// <summary>
    ///     Создать пузырь с анимацией вращающейся коробки
    /// </summary>
    /// <returns></returns>
    public static CoinsBubble BGood()
    {
        return MakeBubble<CoinsBubble>(instance.GoodsBubblePrefab);
    }

    /// <summary>
    /// Создать пузырь с анимацией Zzz
    /// </summary>
    /// <returns></returns>
    public static BubbleButton BZzz()
    {
        return MakeBubble<BubbleButton>( instance.ZzzBubblePrefab );
    }

    //------------------------------------------------------------------------------------------
    /// <summary>
    ///     Колбэк пузырька
    /// </summary>
    /// <param name="_icon">Спрайт для кнопки</param>
    /// <param name="_onClick">Колбэк</param>
    /// <returns>Созданный пузырек</returns>
    public static IconBubble BIcon( Sprite _icon = null, Action _onClick = null )
    {
        var _bubble = MakeBubble<IconBubble>( instance.BubbleIconPrefab );
        _bubble.Set( _icon, _onClick );
        return _bubble;
    }

    public static IconBubble BDrop(Sprite _icon = null, Action _onClick = null)
    {
        var _bubble = MakeBubble<IconBubble>(instance.BubbleDropPrefab);
        _bubble.Set(_icon, _onClick);

        // The drop prefab may have no Animator, in which case the bubble simply shows without the
        // entry animation.
        Animator _anim = _bubble.GetComponent<Animator>();
        if (_anim != null)
        {
            // Snaps to "start" right away, then a random delay staggers the "on" animation so
            // several drops don't pop in unison.
            _anim.CrossFade("start", 0.0f);

            // Runs on the bubble itself, so destroying the bubble also stops the pending
            // animation.
            _bubble.StartCoroutine(StartAnimation(_anim, "on"));
        }
        return _bubble;
    }

    private static IEnumerator StartAnimation(Animator animator, string animationName)
    {
        // Delay is uniform in 0..1 s.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 1.0f));

        animator.CrossFade(animationName, 0.0f);

        yield break;
    }

    /// <summary>
    ///     Колбэк пузырька
    /// </summary>
    /// <param name="_icon">Спрайт для кнопки</param>
    /// <param name="_onClick">Колбэк</param>
    /// <returns>Созданный пузырек</returns>
    public static IconBubble BIcon( Icons _icon = global::Icons.noone, Action _onClick = null )
    {
        return BIcon( GetSprite( _icon ), _onClick );
    }

    /// <summary>
    ///     Пузырек с прогрессом
    /// </summary>
    /// <param name="_icon">Спрайт для пузырька</param>
    /// <param name="_progress">Начальный прогресс</param>
    /// <returns>Созданный пузырек</returns>
    public static ProgressBubble BProgress( Sprite _icon, float _progress = 0.0f )
    {
        var _bubble = MakeBubble<ProgressBubble>( instance.BubbleProgressPrefab );
        _bubble.Set( _progress, _icon );
        return _bubble;
    }

    /// <summary>
    ///     Пузырек с прогрессом
    /// </summary>
    /// <param name="_icon">Спрайт для пузырька</param>
    /// <param name="_progress">Начальный прогресс</param>
    /// <returns>Созданный пузырек</returns>
    public static ProgressBubble BProgress( Icons _icon = global::Icons.noone, float _progress = 0.0f )
    {
        return BProgress( GetSprite( _icon ), _progress );
    }

    /// <summary>
    ///     Пузырек с прогрессом
    /// </summary>
    /// <param name="_icon">Спрайт для пузырька</param>
    /// <param name="_onProgressUpdate">
    ///     Делегат для obj.onProgressUpdate += , где obj - ProgressBubble или
    ///     JobView
    /// </param>
    /// <returns>Созданный пузырек</returns>
    public static ProgressBubble BProgress( Sprite _icon, ref Action<float> _onProgressUpdate )
    {
        ProgressBubble _bubble = BProgress( _icon, 0.0f );
        // Attaches to the caller's delegate; the lambda keeps the bubble referenced until the
        // caller unsubscribes or drops the delegate.
        _onProgressUpdate += _f => _bubble.curPorgress = _f;
        return _bubble;
    }

    /// <summary>
    ///     Пузырек с прогрессом
    /// </summary>
    /// <param name="_icon">Спрайт для пузырька</param>
    /// <param name="_onProgressUpdate">
    ///     Делегат для obj.onProgressUpdate += , где obj - ProgressBubble или
    ///     JobView
    /// </param>
    /// <returns>Созданный пузырек</returns>
    public static ProgressBubble BProgress(
        Icons _icon,
        ref Action<float> _onProgressUpdate )
    {
        return BProgress( GetSprite( _icon ), ref _onProgressUpdate );
    }

    /// <summary>
    ///     Колбэк пузырька
    /// </summary>
    /// <param name="_icon">Спрайт для кнопки</param>
    /// <param name="_onClick">Колбэк нажатия на кнопку</param>
    /// <returns>Созданный пузырек</returns>
    public static IconBubble BCustom(Sprite _icon, Action _onClick = null)
    {
        var _bubble = MakeBubble<IconBubble>(instance.BubbleCustomButtonPrefab);
        _bubble.Set( _icon, _onClick );
        return _bubble;
    }

    /// <summary>
    ///     Колбэк пузырька
    /// </summary>
    /// <param name="_icon">Спрайт для кнопки</param>
    /// <param name="_onClick">Колбэк нажатия на кнопку</param>
    /// <returns>Созданный пузырек</returns>
    public static IconBubble BCustom( Icons _icon, Action _onClick = null )
    {
        return BCustom( GetSprite( _icon ), _onClick );
    }

    /// <summary>
    /// Пузырь смайл для мобов
    /// </summary>
    /// <returns></returns>
    public static Bubble BSmile()
    {
        return BPrefab(instance.BubbleSmile.gameObject);
    }

    /// <summary>
    ///     Пузырек из префаба
    /// </summary>
    /// <param name="_prefab">Префаб</param>
    /// <returns>Созданный пузырек</returns>
    public static Bubble BPrefab( GameObject _prefab )
    {
        var _copy = Instantiate( _prefab );
        // Prefabs without a Bubble component get a plain one added, so the result is never null.
        return _copy.GetComponent<Bubble>() ?? _copy.AddComponent<Bubble>();
    }

    //------------------------------------------------------------------------------------------

    /// <summary>
    ///     Показать вопрос "Подтвердить действие?"
    /// </summary>
    /// <param name="_root">Родитель для пузыря</param>
    /// <param name="_onCancel">Действие для кнопки "Отменить"</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowConfirm([NotNull] Transform _root,
                                          Action _onCancel = null)
    {
        // Repeated calls return the existing confirm group instead of stacking a second one.
        var existing = Get( _root, "Confirm" );
        if (existing != null)
        {
            return existing;
        }
        // Spacing 3 + 1.5 + 0.5 = 5 widens the arc beyond the default radius of 3.
        var _group = ShowCustom(_root,
                                "Confirm",
                                3.0f + 1.5f + 0.5f,
                                BCustom(global::Icons.k_YesNo_Cancel, _onCancel));
        // Lifts the confirm group 1.15 units in its own local space, after ShowCustom has
        // positioned it.
        _group.transform.Translate(0.0f, 1.15f, 0.0f);
        return _group;
    }

    /// <summary>
    ///     Скрыть вопрос "Подтвердить действие?"
    /// </summary>
    /// <param name="_root"></param>
    public static void HideConfirm([NotNull] Transform _root)
    {
        Hide(_root, "Confirm");
    }

    //------------------------------------------------------------------------------------------
    /// <summary>
    ///     Показать пузырек с иконкой
    /// </summary>
    /// <param name="_root">Родитель для пузыря</param>
    /// <param name="_icon">Иконка</param>
    /// <param name="_onConfirm">Колбэк для кнопки "Подтвердить"</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowIcon([NotNull] Transform _root,
        Sprite _icon,
        Action _onConfirm = null)
    {
        return ShowCustom(_root, "_icon", BIcon(_icon, _onConfirm));
    }

    /// <summary>
    ///     Показать пузырек с иконкой
    /// </summary>
    /// <param name="_root">Родитель для пузыря</param>
    /// <param name="_icon">Иконка</param>
    /// <param name="_onConfirm">Колбэк для кнопки "Подтвердить"</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowIcon([NotNull] Transform _root,
        Icons _icon,
        Action _onConfirm = null)
    {
        return ShowCustom( _root, "_icon", BIcon( _icon, _onConfirm ) );
    }

    /// <summary>
    ///     Показать пузырек с иконкой
    /// </summary>
    /// <param name="_root">Родитель для пузыря</param>
    /// <param name="_icon">Иконка</param>
    /// <param name="_destroyIn">Через сколько секунд пузырек будет убран (2 секунды )</param>
    /// <param name="_onConfirm">Колбэк для кнопки "Подтвердить"</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowIcon([NotNull] Transform _root,
        Sprite _icon,
        float _destroyIn = 2.0f,
        Action _onConfirm = null)
    {
        // Shows the icon and schedules its own removal; a non-positive time removes it at once.
        BubbleGroup _bubble = ShowIcon( _root, _icon, _onConfirm );
        _bubble.Hide(_destroyIn);
        return _bubble;
    }

    /// <summary>
    ///     Показать пузырек с иконкой
    /// </summary>
    /// <param name="_root">Родитель для пузыря</param>
    /// <param name="_icon">Иконка</param>
    /// <param name="_destroyIn">Через сколько секунд пузырек будет убран</param>
    /// <param name="_onConfirm">Колбэк для кнопки "Подтвердить"</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowIcon([NotNull] Transform _root,
        Icons _icon,
        float _destroyIn = 2.0f,
        Action _onConfirm = null)
    {
        BubbleGroup _bubble = ShowIcon( _root, _icon, _onConfirm );
        _bubble.Hide( _destroyIn );
        return _bubble;
    }

    /// <summary>
    ///     Скрыть пузырек (любой, показанный через ShowIcon)
    /// </summary>
    /// <param name="_root"></param>
    public static void HideIcon([NotNull] Transform _root)
    {
        Hide(_root, "_icon");
    }

    //------------------------------------------------------------------------------------------
    /// <summary>
    ///     Создать пузырик из набора пузырьков
    /// </summary>
    /// <param name="_root">Родитель для будущего пузырька</param>
    /// <param name="_name">Имя пузырька</param>
    /// <param name="_spacing">Растояние между пузырьками</param>
    /// <param name="_bubbles">Пузырьки для добавления</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowCustom(Transform _root,
        string _name,
        float _spacing,
        params Bubble[] _bubbles)
    {
        // A null root gives null rather than an exception, so callers must check the result.
        if (_root == null)
        {
            return null;
        }
        BubbleGroup _group = ShowCustom( _root, _spacing, _bubbles );
        if (_group == null)
        {
            return null;
        }
        _group.gameObject.name = _name;
        return _group;
    }

    /// <summary>
    ///     Создать пузырик из набора пузырьков
    /// </summary>
    /// <param name="_root">Родитель для будущего пузырька</param>
    /// <param name="_spacing">Растояние между пузырьками</param>
    /// <param name="_bubbles">Пузырьки для добавления</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowCustom([NotNull] Transform _root,
                                         float _spacing,
                                         params Bubble[] _bubbles)
    {
        // Null array returns null; an empty array still produces an empty group.
        if (_bubbles == null)
        {
            return null;
        }
        //Проверить, нет ли уже такого пузырька
        Transform node = GetBubbleNode(_root);
        if (node == null)
        {
            return null;
        }
        //Если такой пузырек есть, то скрыть его
        BubbleGroup existBubble = node.GetComponentInChildren<BubbleGroup>();
        if (existBubble != null && existBubble.isActiveAndEnabled)
        {
            existBubble.StopAllCoroutines();
        }
        // The current front group (child 0) is hidden but kept, so hiding the new group can bring
        // it back.
        DisableGroup(node);
        //Создать новый пузырек
        var group = new GameObject("__unnamed").transform;
        BubbleSetParent( group, node );
        // New group becomes child 0, the position DisableGroup and EnableGroup treat as the
        // visible one.
        group.SetAsFirstSibling();
        BubbleGroup _groupComp = group.gameObject.AddComponent<BubbleGroup>();
        //Установка позиций пузырьков
        var angle = (-(_bubbles.Length - 1) * 0.5f) * bubbleSpacing;
        for ( var i = 0; i < _bubbles.Length; i++ )
        {
            Bubble _b = _bubbles[i];
            // Null entries are skipped but still take up an arc slot, keeping the others'
            // positions.
            if ( _b != null )
            {
                Transform _t = _b.transform;
                BubbleSetParent( _t, group );
                // Point on a circle whose top sits at the origin: angle 0 gives (0, 0); ±20° with
                // spacing 3 gives about (±1.03, −0.18).
                _t.localPosition = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle) - 1) * _spacing;
                // Converts radians to degrees for the bubble's tilt.
                _b.SetRotation(57.2957795F * angle);
            }
            angle += bubbleSpacing;
        }
        _groupComp.bubbles = _bubbles;
        return _groupComp;
    }

    /// <summary>
    ///     Создать пузырик из набора пузырьков
    /// </summary>
    /// <param name="_root">Родитель для будущего пузырька</param>
    /// <param name="_name">Имя пузырька</param>
    /// <param name="_bubbles">Пузырьки для добавления</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowCustom([NotNull] Transform _root,
        string _name,
        params Bubble[] _bubbles)
    {
        return ShowCustom( _root, _name, bubbleRadius, _bubbles );
    }

    /// <summary>
    ///     Создать пузырик из набора пузырьков
    /// </summary>
    /// <param name="_root">Родитель для будущего пузырька</param>
    /// <param name="_bubbles">Пузырьки для добавления</param>
    /// <returns>Созданный пузырек (если вызов не повторный)</returns>
    public static BubbleGroup ShowCustom([NotNull] Transform _root, params Bubble[] _bubbles)
    {
        return ShowCustom( _root, bubbleRadius, _bubbles );
    }

    /// <summary>
    ///     Скрыть пузырек
    /// </summary>
    /// <param name="_root"></param>
    public static void Hide([NotNull] Transform _root)
    {
        Transform _nodeRoot = GetBubbleNode( _root );
        // Destroys the front group and then reveals the one that becomes child 0, i.e. the
        // previously shown group.
        if ( _nodeRoot.childCount > 0 )
        {
            DestroyImmediate(_nodeRoot.GetChild(0).gameObject);
            EnableGroup( _nodeRoot );
        }
    }

    public static void Hide(BubbleGroup _group, float _time = 0.0f)
    {
        if (_group != null)
        {
            HideGroup( _group.transform, _time );
        }
    }

    /// <summary>
    ///     Скрыть пузырек
    /// </summary>
    /// <param name="_root"></param>
    public static void Hide([NotNull] Transform _root, string _name, float _time = 0.0f)
    {
        var _group = Get(_root, _name);
        if (_group != null)
        {
            Hide(_group, _time);
        }
    }

    public static void HideAll([NotNull] Transform _root, bool _useDelay = false)
    {
            Transform _nodeRoot = GetBubbleNode(_root);
            if (_nodeRoot != null)
            {
                BubbleGroup group = _nodeRoot.GetComponentInChildren<BubbleGroup>();
                if (_useDelay && group != null && group.isActiveAndEnabled)
                {
                    group.StopAllCoroutines();
                    // Started on the group being removed, so the wait stops if that group is
                    // destroyed or disabled first.
                    group.StartCoroutine(HideBubble(_nodeRoot));
                }
                else
                {
                    // DestroyImmediate shrinks childCount immediately, which is what lets this
                    // loop end.
                    while ( _nodeRoot.childCount > 0 )
                    {
                        DestroyImmediate( _nodeRoot.GetChild( 0 ).gameObject );
                    }
                }
            }
    }

    private static IEnumerator HideBubble(Transform node)
    {
        // Any Animator under the node gets "off", and removal waits 1 s for the animation to play.
        var animators = node.GetComponentsInChildren<Animator>();

        if (animators != null && animators.Length > 0)
        {
            foreach (var animator in animators)
            {
                animator.CrossFade("off", 0.0f);
            }

            yield return new WaitForSeconds(1.0f);
        }

        while (node.childCount > 0)
        {
            DestroyImmediate(node.GetChild(0).gameObject);
        }

        yield break;
    }

    /// <summary>
    ///     Получить пузырек по имени
    /// </summary>
    /// <param name="_root">Родитель всех пузырьков</param>
    /// <param name="_name">Имя нужного пузырька</param>
    /// <returns>При неудаче возвращает null</returns>
    public static BubbleGroup Get([NotNull] Transform _root, string _name)
    {
        Transform bubbleNode = GetBubbleNode(_root);
        if (bubbleNode == null)
        {
            return null;
        }
        // Find looks only at direct children of the node, matching the group's GameObject name.
        Transform child = bubbleNode.Find(_name);
        if (child == null)
        {
            return null;
        }
        return child.GetComponent<BubbleGroup>();
    }

    /// <summary>
    ///     Получить все пузырьки нужного типа
    /// </summary>
    /// <typeparam name="T">Тип пузырьков</typeparam>
    /// <param name="_root">Родитель всех пузырьков</param>
    /// <param name="_onlyVisible">
    ///     Выбирать пузырьки только из активной на данный момент группы
    ///     пузырьков
    /// </param>
    /// <returns>Список пузырьков. При неудаче возвращает пустой список</returns>
    [NotNull]
    public static List<T> GetBubbles<T>([NotNull] Transform _root,
        bool _onlyVisible = true) where T : Bubble
    {
        Transform _bubbleNode = GetBubbleNode(_root);
        // Collects from every group, including hidden ones kept behind the front group.
        if (!_onlyVisible)
        {
            var _list = new List<T>();
            foreach (Transform _t in _bubbleNode.transform)
            {
                var _group = _t.GetComponent<BubbleGroup>();
                if (_group == null)
                {
                    continue;
                }
                _list.AddRange(_group.GetBubbles<T>());
            }
            return _list;
        }
        // GetComponentInChildren skips inactive objects, so this yields the active group.
        var _activeGroup = _bubbleNode.GetComponentInChildren<BubbleGroup>();
        if (_activeGroup == null)
        {
            return new List<T>();
        }
        return _activeGroup.GetBubbles<T>();
    }

    /// <summary>
    ///     Получить кнопку подтверждения с вопросом
    /// </summary>
    /// <param name="_root">Родитель всех пузырьков</param>
    /// <returns>Найденная кнопка, или null</returns>
    public static Button GetConfirmBubble([NotNull] Transform _root)
    {
        List<IconBubble> _list = GetBubbles<IconBubble>(_root);
        // Expects exactly two icon bubbles in the active group; any other count gives null.
        return (_list.Count == 2) ? _list[1].GetComponent<Button>() : null;
    }

    /// <summary>
    ///     Получить кнопку отмены вопроса
    /// </summary>
    /// <param name="_root">Родитель всех пузырьков</param>
    /// <returns>Найденная кнопка, или null</returns>
    public static Button GetCancelBubble([NotNull] Transform _root)
    {
        List<IconBubble> _list = GetBubbles<IconBubble>(_root);
        return (_list.Count == 2) ? _list[0].GetComponent<Button>() : null;
    }

    /// <summary>
    ///     Скрыть группу
    /// </summary>
    /// <param name="_groupTransform">Дочерний элемент _nodeRoot</param>
    /// <param name="_time">Время до скрытия</param>
    private static void HideGroup(Transform _groupTransform, float _time = 0.0f)
    {
        // Empty groups are ignored, both for immediate and delayed hides.
        if ( _groupTransform == null || _groupTransform.childCount == 0 )
        {
            return;
        }
        //Включить предыдущую группу
        var _index = GetGroupIndex( _groupTransform );
        if ( _time <= 0.0f )
        {
            EnableGroup( _groupTransform.parent, _index + 1 );
            DestroyImmediate( _groupTransform.gameObject );
        }
        //Запустить корутину с паузой
        else
        {
            // Runs on the Bubbles instance so the delay survives even if the group itself is
            // deactivated meanwhile.
            instance.StartCoroutine(DestroyGroupIn(_groupTransform, _time));
        }
    }

    //----------------------------------
    //Комутая

    private static IEnumerator DestroyGroupIn(Transform _groupTransform, float _time)
    {
        //Пауза
        yield return new WaitForSeconds( _time );
        // Calls back with zero time, so the delayed path ends in the immediate path.
        HideGroup(_groupTransform);
    }

    private static int GetGroupIndex(Transform _group)
    {
        for (var i = _group.parent.childCount - 1; i >= 0; i--)
        {
            if (_group.parent.GetChild(i) == _group)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    ///     Создать прикрепленную полоску для пузырей
    /// </summary>
    /// <param name="_root"></param>
    /// <param name="_position"></param>
    /// <returns></returns>
    public static Transform GetBubbleNode(Transform _root, Vector3 _position)
    {
        //Если изначально передан пузырек
        if (_root == null || _root.name == "bubble node")
        {
            return _root;
        }
        //Если пузырек уже есть
        Transform _t = _root.Find("bubble node");
        if (_t == null)
        {
            _t = new GameObject("bubble node").transform;
            Billboard.ApplyBillboardRotation(_t, Camera.main);
            // For a usable world scale, place in world space and keep the world pose; for a
            // near-zero scale, setting local values avoids dividing by that scale.
            if (_root.lossyScale.sqrMagnitude > 0.001f)
            {
                _t.position = _root.position + _position;
                _t.SetParent(_root, true);
            }
            else
            {
                _t.localPosition = _position;
                _t.localScale = Vector3.one;
                _t.SetParent(_root, false);
            }
            _t.gameObject.AddComponent<Billboard>();
        }
        return _t;
    }

    /// <summary>
    ///     Создать прикрепленную полоску для пузырей
    /// </summary>
    /// <param name="_root"></param>
    /// <returns></returns>
    public static Transform GetBubbleNode( Transform _root )
    {
        // Default node height is 2.65 units above the root.
        return GetBubbleNode(_root, new Vector3(0, 2.65f));
    }

    /// <summary>
    ///     Скрыть группу по индексу
    /// </summary>
    /// <param name="_nodeRoot">Полоска с пузырьками</param>
    /// <param name="_index">Индекс группы</param>
    private static void DisableGroup(Transform _nodeRoot, int _index = 0)
    {
        // Out-of-range indices are ignored.
        if ( _nodeRoot.childCount > _index )
        {
            _nodeRoot.GetChild( _index ).gameObject.SetActive( false );
        }
    }

    private static void EnableGroup(Transform _nodeRoot, int _index = 0)
    {
        if ( _nodeRoot.childCount > _index )
        {
            _nodeRoot.GetChild( _index ).gameObject.SetActive( true );
        }
    }

    //--------------------------------------------------------------------------------------------------
    /// <summary>
    ///     Установка значений для пузырька (позиция, ориентация и размер)
    /// </summary>
    /// <param name="_bubbleTransform"></param>
    /// <param name="_targetNode"></param>
    private static void BubbleSetParent(Transform _bubbleTransform, Transform _targetNode)
    {
        // Resets local pose after parenting so prefab transforms don't leak into the arc layout.
        _bubbleTransform.SetParent(_targetNode);
        _bubbleTransform.localPosition = Vector3.zero;
        _bubbleTransform.localRotation = Quaternion.identity;
        _bubbleTransform.localScale = Vector3.one;
    }

    private static T MakeBubble<T>(Transform _prefab) where T : Bubble
    {
        Transform _copy = Instantiate(_prefab);
        // Returns null if the prefab lacks a T component; callers then fail on their Set call.
        return _copy.GetComponent<T>();
    }

    public static Sprite GetSprite(Icons _icon)
    {
        // The enum value is cast to byte, so the mapping only covers values 0..255.
        return instance.Icons[(byte) _icon];
    }

    public static Transform GetShine()
    {
        return instance.BubbleShinePrefab;
    }
}
