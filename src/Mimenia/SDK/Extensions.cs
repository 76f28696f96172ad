using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using LinqExpression = System.Linq.Expressions.Expression;
using Random = UnityEngine.Random;

namespace Mimenia.SDK
{
    /// <summary>
    /// The SDK's extension methods. Calls on null delegates do nothing, and lookups out of range give
    /// a default instead of throwing.
    /// </summary>
    public static class Extensions
    {
        public enum ProducerType
        {
            Everything,
            Clicker,
            Entity,
            Camelcade,
            WizardStore,
            NPC
        }

        /// <summary>
        /// How the results of several handlers of a Func event combine.
        /// </summary>
        public enum FuncMode
        {
            /// <summary>
            /// False as soon as any handler returns false.
            /// </summary>
            Any,
            /// <summary>
            /// The last handler's result, as a plain call gives.
            /// </summary>
            Last
        }

        /// <summary>
        /// Something on the map that gives an item. Object is null for a clicker group that drops
        /// the item but has nothing out at the moment.
        /// </summary>
        public class Producer
        {
            public ProducerType Type;
            public GameObject Object;
            public EntityBase Entity;

            public Producer(ProducerType _type, GameObject _object, EntityBase _entity)
            {
                Type = _type;
                Object = _object;
                Entity = _entity;
            }
        }

        #region Delegates

        public static void Execute(this Action _action)
        {
            if (_action != null)
            {
                _action();
            }
        }

        public static void Execute<T>(this Action<T> _action, T _arg)
        {
            if (_action != null)
            {
                _action(_arg);
            }
        }

        public static void Execute<T1, T2>(this Action<T1, T2> _action, T1 _arg1, T2 _arg2)
        {
            if (_action != null)
            {
                _action(_arg1, _arg2);
            }
        }

        public static void Execute<T1, T2, T3>(this Action<T1, T2, T3> _action, T1 _arg1, T2 _arg2, T3 _arg3)
        {
            if (_action != null)
            {
                _action(_arg1, _arg2, _arg3);
            }
        }

        /// <summary>
        /// The default of the result when nobody listens.
        /// </summary>
        public static TResult Execute<T, TResult>(this Func<T, TResult> _func, T _arg)
        {
            return _func != null ? _func(_arg) : default(TResult);
        }

        public static TResult Execute<T1, T2, TResult>(this Func<T1, T2, TResult> _func, T1 _arg1, T2 _arg2)
        {
            return _func != null ? _func(_arg1, _arg2) : default(TResult);
        }

        /// <summary>
        /// Asks every handler; _def when nobody listens.
        /// </summary>
        public static bool Execute<T>(this Func<T, bool> _func, T _arg, FuncMode _mode, bool _def)
        {
            if (_func == null)
            {
                return _def;
            }
            bool result = _def;
            foreach (Func<T, bool> handler in _func.GetInvocationList())
            {
                result = handler(_arg);
                if (_mode == FuncMode.Any && !result)
                {
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// A handler for the event that runs the action and ignores the event's arguments; a
        /// handler with a result returns its type's default.
        /// </summary>
        public static Delegate Make(this EventInfo _event, Action _action)
        {
            MethodInfo invoke = _event.EventHandlerType.GetMethod("Invoke");
            ParameterInfo[] infos = invoke.GetParameters();
            System.Linq.Expressions.ParameterExpression[] parameters = new System.Linq.Expressions.ParameterExpression[infos.Length];
            for (int i = 0; i < infos.Length; i++)
            {
                parameters[i] = LinqExpression.Parameter(infos[i].ParameterType, infos[i].Name);
            }
            LinqExpression body = LinqExpression.Invoke(LinqExpression.Constant(_action));
            if (invoke.ReturnType != typeof(void))
            {
                body = LinqExpression.Block(body, LinqExpression.Default(invoke.ReturnType));
            }
            return LinqExpression.Lambda(_event.EventHandlerType, body, parameters).Compile();
        }

        #endregion

        #region Collections

        /// <summary>
        /// Adds the item unless the collection holds it already; true when added.
        /// </summary>
        public static bool AddOnce<T>(this ICollection<T> _collection, T _item)
        {
            if (_collection.Contains(_item))
            {
                return false;
            }
            _collection.Add(_item);
            return true;
        }

        /// <summary>
        /// Sets the value of the key, so the key is there once however often it is added.
        /// </summary>
        public static void AddOnce<TKey, TValue>(this Dictionary<TKey, TValue> _dictionary, TKey _key, TValue _value)
        {
            _dictionary[_key] = _value;
        }

        public static int CountSafe<T>(this ICollection<T> _collection)
        {
            return _collection != null ? _collection.Count : 0;
        }

        /// <summary>
        /// A random element; _def for an empty or null list.
        /// </summary>
        public static T GetRandom<T>(this IList<T> _list, T _def = default(T))
        {
            return _list != null && _list.Count > 0 ? _list[Random.Range(0, _list.Count)] : _def;
        }

        /// <summary>
        /// Shuffles the list in place and returns it.
        /// </summary>
        public static IList<T> Shuffle<T>(this IList<T> _list)
        {
            for (int i = _list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T swap = _list[i];
                _list[i] = _list[j];
                _list[j] = swap;
            }
            return _list;
        }

        /// <summary>
        /// The element at the index moved into range: the last one past the end, the first one
        /// before the start.
        /// </summary>
        public static T GetClamped<T>(this IList<T> _list, int _index)
        {
            if (_list == null || _list.Count == 0)
            {
                return default(T);
            }
            return _list[Mathf.Clamp(_index, 0, _list.Count - 1)];
        }

        public static T Get<T>(this IList<T> _list, int _index, T _def = default(T))
        {
            return _list.IsInRange(_index) ? _list[_index] : _def;
        }

        public static bool IsInRange<T>(this IList<T> _list, int _index)
        {
            return _list != null && _index >= 0 && _index < _list.Count;
        }

        public static T First<T>(this IList<T> _list, T _def = default(T))
        {
            return _list != null && _list.Count > 0 ? _list[0] : _def;
        }

        public static T Last<T>(this IList<T> _list, T _def = default(T))
        {
            return _list != null && _list.Count > 0 ? _list[_list.Count - 1] : _def;
        }

        /// <summary>
        /// A new list with the elements; a copy when the collection is a list already.
        /// </summary>
        public static List<T> ToList<T>(this ICollection<T> _collection)
        {
            return new List<T>(_collection);
        }

        public static int IndexOf<T>(this T[] _array, T _item)
        {
            return Array.IndexOf(_array, _item);
        }

        public static int IndexOf<T>(this IList<T> _list, Func<T, bool> _match)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_match(_list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public static bool Contains<T>(this T[] _array, T _item)
        {
            return Array.IndexOf(_array, _item) >= 0;
        }

        public static bool Contains<T>(this IList<T> _list, Func<T, bool> _match)
        {
            return _list.IndexOf(_match) >= 0;
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> _dictionary, TKey _key, TValue _def = default(TValue))
        {
            TValue value;
            return _dictionary.TryGetValue(_key, out value) ? value : _def;
        }

        /// <summary>
        /// The value of the key, added as a new one when the key is missing.
        /// </summary>
        public static TValue GetOrNew<TKey, TValue>(this IDictionary<TKey, TValue> _dictionary, TKey _key) where TValue : new()
        {
            TValue value;
            if (!_dictionary.TryGetValue(_key, out value))
            {
                value = new TValue();
                _dictionary.Add(_key, value);
            }
            return value;
        }

        public static void Replace<TKey, TValue>(this IDictionary<TKey, TValue> _dictionary, TKey _key, TValue _value)
        {
            _dictionary[_key] = _value;
        }

        /// <summary>
        /// The value as T, converting numbers (a JSON number is a long) and enums; _def when it
        /// is null or does not convert.
        /// </summary>
        public static T Cast<T>(this object _value, T _def = default(T))
        {
            if (_value is T)
            {
                return (T)_value;
            }
            if (_value == null)
            {
                return _def;
            }
            try
            {
                if (typeof(T).IsEnum)
                {
                    return (T)Enum.ToObject(typeof(T), Convert.ToInt64(_value, CultureInfo.InvariantCulture));
                }
                if (_value is IConvertible)
                {
                    return (T)Convert.ChangeType(_value, typeof(T), CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
            }
            return _def;
        }

        #endregion

        #region Game objects and values

        /// <summary>
        /// Whether this is the player's own game, not a friend's city being visited.
        /// </summary>
        public static bool IsCurrent(this Player _player)
        {
            return _player != null && _player == Player.Current;
        }

        /// <summary>
        /// The entity types whose jobs make the item.
        /// </summary>
        public static List<EntityData> GetProducerTypes(this Item _item)
        {
            List<EntityData> types = _item != null ? EntityDatabase.instance.GetProducers(_item.id) : null;
            return types != null ? new List<EntityData>(types) : new List<EntityData>();
        }

        /// <summary>
        /// What gives the item in the shown city: clickers out on the map (or their group, when
        /// none is out), the entities whose jobs make it (NPC for entities of that category), and
        /// caravans whose rewards hold it. No wizard store exists in the game, so none is listed.
        /// </summary>
        public static List<Producer> GetProducers(this Item _item, ProducerType _type = ProducerType.Everything)
        {
            List<Producer> result = new List<Producer>();
            if (_item == null)
            {
                return result;
            }
            bool all = _type == ProducerType.Everything;
            if ((all || _type == ProducerType.Clicker) && ClickerManager.Instance != null)
            {
                int[] groups = ClickerManager.Instance.GetProducer(_item.id);
                if (groups.Length > 0)
                {
                    foreach (ClickerArea area in ClickerManager.Instance.Areas)
                    {
                        if (area == null || area.Existing == null)
                        {
                            continue;
                        }
                        foreach (ClickerObject clicker in area.Existing)
                        {
                            if (clicker != null && clicker.Group != null && groups.Contains(clicker.Group.Index))
                            {
                                result.Add(new Producer(ProducerType.Clicker, clicker.gameObject, null));
                            }
                        }
                    }
                    if (result.Count == 0)
                    {
                        result.Add(new Producer(ProducerType.Clicker, null, null));
                    }
                }
            }
            Player player = Player.Active;
            if (player == null)
            {
                return result;
            }
            List<EntityData> types = _item.GetProducerTypes();
            foreach (EntityBase entity in player.Entities.GetEntities())
            {
                if (entity == null || !types.Contains(entity.EntityData))
                {
                    continue;
                }
                ProducerType kind = entity.EntityData.Category == EntityCategory.NPC ? ProducerType.NPC : ProducerType.Entity;
                if (all || _type == kind)
                {
                    result.Add(new Producer(kind, entity.ViewGameObject, entity));
                }
            }
            if (all || _type == ProducerType.Camelcade)
            {
                foreach (EntityExportParts caravan in player.Entities.GetEntities<EntityExportParts>())
                {
                    if (caravan.GetRewardList().Exists(x => x.id == _item.id))
                    {
                        result.Add(new Producer(ProducerType.Camelcade, caravan.ViewGameObject, caravan));
                    }
                }
            }
            return result;
        }

        public static void Pay(this IList<Item> _price, StatisticTag _tag, Payment.EventHandler _onPaid, Payment.EventHandler _onDeclined, GameObject _target)
        {
            Payment.Pay(_price, _tag, _onPaid, _onDeclined, _target);
        }

        public static bool CheckFlag<T>(this T _value, T _flag) where T : struct, Enum
        {
            return _value.HasFlag(_flag);
        }

        public static Sprite GetSprite(this Icons _icon)
        {
            return Bubbles.GetSprite(_icon);
        }

        public static string SecToTime(this int _seconds)
        {
            return Clocks.SecToTime(_seconds);
        }

        public static string SecToTime(this long _seconds)
        {
            return Clocks.SecToTime(_seconds);
        }

        /// <summary>
        /// The value of a static field (constants included); the default when there is none.
        /// </summary>
        public static T GetStaticFieldValue<T>(this Type _type, string _name, BindingFlags _flags)
        {
            FieldInfo field = _type.GetField(_name, _flags);
            return field != null ? field.GetValue(null).Cast<T>() : default(T);
        }

        public static string Localize(this string _key)
        {
            return Language.Get(_key);
        }

        /// <summary>
        /// The text with its first letter in capitals.
        /// </summary>
        public static string CapitalLocalize(this string _key)
        {
            string text = Language.Get(_key);
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0], CultureInfo.InvariantCulture) + text.Substring(1);
        }

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Runs the action after the engine time has gone on by the seconds.
        /// </summary>
        public static Coroutine CallTimeout(this MonoBehaviour _owner, Action _action, float _seconds)
        {
            return _owner.StartCoroutine(Timeout(_action, _seconds));
        }

        /// <summary>
        /// Runs the action once the game clock has gone on by the seconds.
        /// </summary>
        public static Coroutine CallTimeoutByClock(this MonoBehaviour _owner, Action _action, int _seconds)
        {
            return _owner.StartCoroutine(TimeoutByClock(_action, Clocks.time + _seconds));
        }

        /// <summary>
        /// Stops the coroutine if it runs and clears the reference.
        /// </summary>
        public static void StopCoroutine(this MonoBehaviour _owner, ref Coroutine _routine)
        {
            if (_routine != null)
            {
                _owner.StopCoroutine(_routine);
                _routine = null;
            }
        }

        private static IEnumerator Timeout(Action _action, float _seconds)
        {
            yield return new WaitForSeconds(_seconds);
            _action.Execute();
        }

        private static IEnumerator TimeoutByClock(Action _action, long _time)
        {
            while (Clocks.time < _time)
            {
                yield return null;
            }
            _action.Execute();
        }

        #endregion

        #region Vectors and bounds

        public static Vector3 SetX(this Vector3 _vector, float _x)
        {
            return new Vector3(_x, _vector.y, _vector.z);
        }

        public static Vector3 SetY(this Vector3 _vector, float _y)
        {
            return new Vector3(_vector.x, _y, _vector.z);
        }

        /// <summary>
        /// The sign of each component, 1 for zero.
        /// </summary>
        public static Vector3 Sign(this Vector3 _vector)
        {
            return new Vector3(Mathf.Sign(_vector.x), Mathf.Sign(_vector.y), Mathf.Sign(_vector.z));
        }

        /// <summary>
        /// An offset on the ground: x and z each scaled by its own random factor in [_min, _max],
        /// y zero.
        /// </summary>
        public static Vector3 RandomXZ(this Vector3 _vector, float _min, float _max)
        {
            return new Vector3(_vector.x * Random.Range(_min, _max), 0f, _vector.z * Random.Range(_min, _max));
        }

        /// <summary>
        /// Each component scaled by its own random factor in [_min, _max].
        /// </summary>
        public static Vector3 RandomXYZ(this Vector3 _vector, float _min, float _max)
        {
            return new Vector3(_vector.x * Random.Range(_min, _max), _vector.y * Random.Range(_min, _max), _vector.z * Random.Range(_min, _max));
        }

        public static bool IsInside(this Vector3 _point, Bounds _bounds)
        {
            return _bounds.Contains(_point);
        }

        /// <summary>
        /// Each component rounded up, so a size covers whole grid cells.
        /// </summary>
        public static Vector3 Ceil(this Vector3 _vector)
        {
            return new Vector3(Mathf.Ceil(_vector.x), Mathf.Ceil(_vector.y), Mathf.Ceil(_vector.z));
        }

        public static Vector3 GetRandomPoint(this Bounds _bounds)
        {
            Vector3 min = _bounds.min, max = _bounds.max;
            return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
        }

        #endregion
    }
}
