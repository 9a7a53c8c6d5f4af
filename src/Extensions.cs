using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's helpers: null-safe delegate calls, collection, reflection, coroutine and vector helpers,
/// and localization shortcuts.
/// </summary>
public static class Extensions
{
    #region Delegates

    public static void Execute(this Action _action)
    {
        if (_action != null) _action();
    }

    public static void Execute<T>(this Action<T> _action, T _a)
    {
        if (_action != null) _action(_a);
    }

    public static void Execute<T1, T2>(this Action<T1, T2> _action, T1 _a, T2 _b)
    {
        if (_action != null) _action(_a, _b);
    }

    public static void Execute<T1, T2, T3>(this Action<T1, T2, T3> _action, T1 _a, T2 _b, T3 _c)
    {
        if (_action != null) _action(_a, _b, _c);
    }

    /// <summary>
    /// Asks every handler; false when any of them refuses. With no handlers the answer is true.
    /// </summary>
    public static bool Execute<T1, T2>(this Func<T1, T2, bool> _func, T1 _a, T2 _b)
    {
        if (_func == null) return true;
        bool result = true;
        foreach (Func<T1, T2, bool> f in _func.GetInvocationList())
            result &= f(_a, _b);
        return result;
    }

    /// <summary>
    /// Calls every handler even when one throws; the errors' text, or null when all went well.
    /// </summary>
    public static string TryExecute<T1, T2>(this Action<T1, T2> _action, T1 _a, T2 _b)
    {
        if (_action == null) return null;
        string errors = null;
        foreach (Action<T1, T2> a in _action.GetInvocationList())
        {
            try
            {
                a(_a, _b);
            }
            catch (Exception e)
            {
                errors += e + "\n";
            }
        }
        return errors;
    }

    #endregion

    #region Collections

    public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> _dict, TKey _key, TValue _default = default)
    {
        TValue value;
        return _dict != null && _key != null && _dict.TryGetValue(_key, out value) ? value : _default;
    }

    /// <summary>
    /// The value under the key; a missing key is added with a new value.
    /// </summary>
    public static TValue GetOrNew<TKey, TValue>(this IDictionary<TKey, TValue> _dict, TKey _key) where TValue : new()
    {
        TValue value;
        if (!_dict.TryGetValue(_key, out value))
            _dict[_key] = value = new TValue();
        return value;
    }

    /// <summary>
    /// The value under the key; a missing key is added with the default value.
    /// </summary>
    public static TValue Request<TKey, TValue>(this IDictionary<TKey, TValue> _dict, TKey _key)
    {
        TValue value;
        if (!_dict.TryGetValue(_key, out value))
            _dict[_key] = value = default;
        return value;
    }

    /// <summary>
    /// Sets the value under the key, adding the key if missing.
    /// </summary>
    public static void Replace<TKey, TValue>(this IDictionary<TKey, TValue> _dict, TKey _key, TValue _value)
    {
        _dict[_key] = _value;
    }

    /// <summary>
    /// Adds unless the key is already there; true if added.
    /// </summary>
    public static bool AddOnce<TKey, TValue>(this IDictionary<TKey, TValue> _dict, TKey _key, TValue _value)
    {
        if (_dict.ContainsKey(_key)) return false;
        _dict.Add(_key, _value);
        return true;
    }

    /// <summary>
    /// Adds unless the item is already there; true if added.
    /// </summary>
    public static bool AddOnce<T>(this IList<T> _list, T _item)
    {
        if (_list.Contains(_item)) return false;
        _list.Add(_item);
        return true;
    }

    public static T First<T>(this ICollection<T> _collection)
    {
        return First(_collection, default);
    }

    /// <summary>
    /// The first item, or the default when there is none.
    /// </summary>
    public static T First<T>(this ICollection<T> _collection, T _default)
    {
        if (_collection != null)
            foreach (T item in _collection)
                return item;
        return _default;
    }

    public static T Last<T>(this IList<T> _list)
    {
        return _list != null && _list.Count > 0 ? _list[_list.Count - 1] : default;
    }

    /// <summary>
    /// The item at the index, or the default outside the list.
    /// </summary>
    public static T Get<T>(this IList<T> _list, int _index, T _default = default)
    {
        return _list.IsInRange(_index) ? _list[_index] : _default;
    }

    /// <summary>
    /// The item at the index clamped into the list (the first below it, the last above it).
    /// </summary>
    public static T GetClamped<T>(this IList<T> _list, int _index)
    {
        return _list[Mathf.Clamp(_index, 0, _list.Count - 1)];
    }

    public static bool IsInRange<T>(this IList<T> _list, int _index)
    {
        return _list != null && _index >= 0 && _index < _list.Count;
    }

    public static T GetRandom<T>(this IList<T> _list)
    {
        return GetRandom(_list, default);
    }

    /// <summary>
    /// A random item, or the default when the list is empty.
    /// </summary>
    public static T GetRandom<T>(this IList<T> _list, T _default)
    {
        return _list == null || _list.Count == 0 ? _default : _list[UnityEngine.Random.Range(0, _list.Count)];
    }

    /// <summary>
    /// The items in a random order (a new list).
    /// </summary>
    public static List<T> Shuffle<T>(this IEnumerable<T> _items)
    {
        var result = new List<T>(_items);
        for (int i = result.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T t = result[i];
            result[i] = result[j];
            result[j] = t;
        }
        return result;
    }

    public static bool Contains<T>(this IEnumerable<T> _items, Func<T, bool> _predicate)
    {
        foreach (T item in _items)
            if (_predicate(item))
                return true;
        return false;
    }

    public static bool Contains<T>(this T[] _array, T _item)
    {
        return Array.IndexOf(_array, _item) >= 0;
    }

    public static int IndexOf<T>(this T[] _array, T _item)
    {
        return Array.IndexOf(_array, _item);
    }

    public static List<T> ToList<T>(this ICollection<T> _collection)
    {
        return new List<T>(_collection);
    }

    public static T[] ToArray<T>(this ICollection<T> _collection)
    {
        var result = new T[_collection.Count];
        _collection.CopyTo(result, 0);
        return result;
    }

    #endregion

    #region Objects and reflection

    /// <summary>
    /// The value as T: itself when it is a T, converted when it is a number, text or enum of another
    /// kind, otherwise the default.
    /// </summary>
    public static T Cast<T>(this object _value, T _default = default)
    {
        if (_value is T same)
            return same;
        if (_value == null)
            return _default;
        try
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)Enum.ToObject(type, _value is string s ? Enum.Parse(type, s) : Convert.ToInt64(_value, CultureInfo.InvariantCulture));
            if (_value is IConvertible)
                return (T)Convert.ChangeType(_value, type, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
        {
        }
        return _default;
    }

    public static T GetStaticFieldValue<T>(this Type _type, string _name, BindingFlags _flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
    {
        FieldInfo field = _type.GetField(_name, _flags);
        return field == null ? default : field.GetValue(null).Cast<T>();
    }

    public static T GetFieldValue<T>(this object _object, string _name, BindingFlags _flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
    {
        FieldInfo field = _object.GetType().GetField(_name, _flags);
        return field == null ? default : field.GetValue(field.IsStatic ? null : _object).Cast<T>();
    }

    /// <summary>
    /// The child (at any depth) with the name, or null.
    /// </summary>
    public static GameObject FindChildGameObject(this GameObject _object, string _name)
    {
        foreach (Transform child in _object.transform)
        {
            if (child.name == _name)
                return child.gameObject;
            GameObject found = child.gameObject.FindChildGameObject(_name);
            if (found != null)
                return found;
        }
        return null;
    }

    public static Sprite GetSprite(this Icons _icon)
    {
        return Resources.Load<Sprite>("Icons/" + _icon);
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Calls the action after the delay (seconds of game time), unless the owner stops it first.
    /// </summary>
    public static Coroutine CallTimeout(this MonoBehaviour _owner, Action _action, float _delay)
    {
        return _owner.StartCoroutine(Timeout(_action, _delay));
    }

    private static IEnumerator Timeout(Action _action, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        _action();
    }

    /// <summary>
    /// Starts the routine in place of the one kept in _routine (which is stopped).
    /// </summary>
    public static void StartCoroutine(this MonoBehaviour _owner, IEnumerator _enumerator, ref Coroutine _routine)
    {
        StopCoroutine(_owner, ref _routine);
        _routine = _owner.StartCoroutine(_enumerator);
    }

    public static void StopCoroutine(this MonoBehaviour _owner, ref Coroutine _routine)
    {
        if (_routine != null)
            _owner.StopCoroutine(_routine);
        _routine = null;
    }

    /// <summary>
    /// Starts the routine only on an active object (an inactive one cannot run it); null otherwise.
    /// </summary>
    public static Coroutine StartCoroutineSafe(this MonoBehaviour _owner, IEnumerator _enumerator)
    {
        return _owner.gameObject.activeInHierarchy ? _owner.StartCoroutine(_enumerator) : null;
    }

    #endregion

    #region Vectors

    public static Vector2 xz(this Vector3 _v)
    {
        return new Vector2(_v.x, _v.z);
    }

    public static Vector3 Sign(this Vector3 _v)
    {
        return new Vector3(Mathf.Sign(_v.x), Mathf.Sign(_v.y), Mathf.Sign(_v.z));
    }

    public static Vector3 Abs(this Vector3 _v)
    {
        return new Vector3(Mathf.Abs(_v.x), Mathf.Abs(_v.y), Mathf.Abs(_v.z));
    }

    public static Vector3 SetX(this Vector3 _v, float _x)
    {
        _v.x = _x;
        return _v;
    }

    public static Vector3 SetZ(this Vector3 _v, float _z)
    {
        _v.z = _z;
        return _v;
    }

    public static Vector3 CeilXZ(this Vector3 _v)
    {
        return new Vector3(Mathf.Ceil(_v.x), _v.y, Mathf.Ceil(_v.z));
    }

    /// <summary>
    /// The size scaled by a random factor in [min, max] on x and z; y is 0.
    /// </summary>
    public static Vector3 RandomXZ(this Vector3 _size, float _min, float _max)
    {
        return new Vector3(_size.x * UnityEngine.Random.Range(_min, _max), 0, _size.z * UnityEngine.Random.Range(_min, _max));
    }

    public static Vector3 RandomXYZ(this Vector3 _size, float _min, float _max)
    {
        return new Vector3(_size.x * UnityEngine.Random.Range(_min, _max), _size.y * UnityEngine.Random.Range(_min, _max), _size.z * UnityEngine.Random.Range(_min, _max));
    }

    public static Vector3 RandomXY(Vector2 _size, float _min, float _max)
    {
        return new Vector3(_size.x * UnityEngine.Random.Range(_min, _max), _size.y * UnityEngine.Random.Range(_min, _max), 0);
    }

    /// <summary>
    /// Along the keys as a polyline: t = 0 is the first key, t = 1 the last.
    /// </summary>
    public static Vector3 Lerp(Vector3[] _keys, float _t)
    {
        if (_keys.Length == 1)
            return _keys[0];
        float position = Mathf.Clamp01(_t) * (_keys.Length - 1);
        int index = Mathf.Min((int)position, _keys.Length - 2);
        return Vector3.Lerp(_keys[index], _keys[index + 1], position - index);
    }

    /// <summary>
    /// A random point of the box (on x and/or z; otherwise its centre line), in world space or in the
    /// target's local space.
    /// </summary>
    public static Vector3 GetRandomPoint(this BoxCollider _box, bool _randomX = true, bool _randomZ = true, Transform target = null)
    {
        Vector3 local = _box.center;
        if (_randomX) local.x += _box.size.x * UnityEngine.Random.Range(-0.5f, 0.5f);
        if (_randomZ) local.z += _box.size.z * UnityEngine.Random.Range(-0.5f, 0.5f);
        Vector3 world = _box.transform.TransformPoint(local);
        return target != null ? target.InverseTransformPoint(world) : world;
    }

    /// <summary>
    /// The box centre in world space.
    /// </summary>
    public static Vector3 GetPoint(this BoxCollider _box)
    {
        return _box.transform.TransformPoint(_box.center);
    }

    /// <summary>
    /// A random point of the bounds; on the ground (the lowest y) when flat.
    /// </summary>
    public static Vector3 GetRandomPoint(this Bounds _bounds, bool _flat = false)
    {
        return new Vector3(
            UnityEngine.Random.Range(_bounds.min.x, _bounds.max.x),
            _flat ? _bounds.min.y : UnityEngine.Random.Range(_bounds.min.y, _bounds.max.y),
            UnityEngine.Random.Range(_bounds.min.z, _bounds.max.z));
    }

    /// <summary>
    /// Whether the point lies within the bounds on the map plane (x and z).
    /// </summary>
    public static bool IsInside(this Vector3 _point, Bounds _bounds)
    {
        return _point.x >= _bounds.min.x && _point.x <= _bounds.max.x && _point.z >= _bounds.min.z && _point.z <= _bounds.max.z;
    }

    public static Ray MouseRay(this Camera _camera)
    {
        return _camera.ScreenPointToRay(Mimenia.SDK.Input.mousePosition);
    }

    #endregion

    #region Localization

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
        return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
    }

    #endregion
}
