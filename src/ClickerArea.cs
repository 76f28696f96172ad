/*
 * Keeps up to MaxCount pooled ClickerObject pickups placed inside the bounds of the configured
 * groups. The public Activate flattens Groups into a ParsedInfo list the first time it runs. It
 * then places one pickup at once, or starts a coroutine that walks the shuffled list with random
 * delays until the area is full. The private Activate chooses each position and registers the
 * pickup in objects, and Deactivate and Clear take pickups out of it. The serialization callbacks
 * store groups as Savedata and rebuild ClickerGroup instances on load, which later resolve their
 * prefab group by index through the owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Candlelight;
using JetBrains.Annotations;
using UnityEngine;
using Pathfinding;

[ExecuteInEditMode]
public class ClickerArea : MonoBehaviour, ISerializationCallbackReceiver
{
  [CanBeNull, SerializeField]
  private ClickerManager owner;

  [PropertyBackingField("Index"), SerializeField]
  private int index = -1;

  [Tooltip("Максимальное число сгенерированных кликеров")]
  public int MaxCount = 5;
  [HideInInspector, SerializeField]
  private Savedata[] groupIndexes = new Savedata[0];
  private List<ParsedInfo> info;
  [SerializeField]
  public List<ClickerGroup> Groups = new List<ClickerGroup>();
  private List<ClickerObject> objects;
  private Coroutine activationRoutine;

  public ClickerManager Owner { get { return owner; } }
  /// <summary>
  /// Assigned lazily from the owner the first time it is read while still -1, and then kept;
  /// OnBeforeSerialize reads it so the id is saved.
  /// </summary>
  public int Index
  {
    get
    {
      if (index == -1 && owner != null)
        index = owner.GetNextId();
      return index;
    }
  }
  /// <summary>
  /// objects stays null until the first Activate that gets past the empty-Groups check, so this
  /// reports 0 before then.
  /// </summary>
  public int Count { get { return objects != null ? objects.Count : 0; } }
  public List<ClickerObject> Existing { get { return objects; } }

  public void Activate(bool _onlyOne = false)
  {
    if (Groups.Count == 0)
      return;

    // The flattened list is built once and cached, so groups or clicker entries added later are
    // not picked up until info is reset.
    if (info == null)
    {
      objects = new List<ClickerObject>(MaxCount);
      info = new List<ParsedInfo>(Groups.Count * 4);
      foreach (var _group in Groups)
        foreach (var _info in _group.Group.Clickers)
          info.Add(new ParsedInfo(_group, _info));
    }
    // Groups without clicker entries have nothing to spawn.
    if (info.Count == 0)
      return;

    int _onBoard = objects.Count;
    if (_onBoard >= MaxCount)
      return;

    // When only one slot is left, for example MaxCount 5 with 4 on board, the pickup is placed
    // directly with no coroutine.
    if (_onlyOne || MaxCount - _onBoard == 1)
    {
      Activate(info.GetRandom());
      return;
    }

    info.Shuffle();
    // A running fill is stopped first so that only one coroutine ever adds pickups.
    if (activationRoutine != null)
      StopCoroutine(activationRoutine);
    activationRoutine = StartCoroutine(activeRoutine());
  }
  private IEnumerator activeRoutine()
  {
    yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));

    // Goes through the list again and again until the area is full, because entries whose group
    // has nothing available add nothing.
    while (true)
    {
      foreach (var _info in info)
      {
        if (objects.Count >= MaxCount)
        {
          activationRoutine = null;
          yield break;
        }
        Activate(_info);
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));
      }
    }
  }

  private void Activate(ParsedInfo _info)
  {
    if (_info.Group.Group.AvailableCount <= 0)
      return;

    // Spawns by the entry's own object name when it is a ClickerObject, otherwise by the owner's
    // default object.
    var _clicker = PoolManager.Pools[ClickerManager.PoolName].Spawn(_info.Info.Object is ClickerObject ? _info.Info.Object.name : Owner.DefaultObject.name).GetComponent<ClickerObject>();
    var _transform = _clicker.transform;
    // With no explicit collider, each spawn gets the border of a random unlocked area, and that
    // bounds is also passed to Init.
    var _bounds = _info.Group.GetCollider();

    _transform.SetParent(transform);

    // Each try that lands within one unit of an existing pickup costs one of four retries. After
    // the fourth miss, a fifth position is kept without a check, so at most five positions are
    // tried.
    sbyte _maxTries = 4;
    for (bool _repeat;;)
    {
      _repeat = false;
      if (_info.Group.CheckWalkable)
      {
        if (_info.Nodes == null)
        {
          var _grid = AstarPath.active.astarData.gridGraph;
          // Walkable nodes are gathered once per entry and reused, so later changes to the grid
          // are not seen here.
          _info.Nodes = _grid.GetNodesInArea(_bounds).FindAll(x => x.Walkable);
        }
        // Prefers walkable nodes with no map object and no safety zones. If none is free, any
        // walkable node is used; with no walkable node the pickup goes back to its pool unplaced.
        var _node = _info.Nodes.FindAll(x => x.mapObject == null && x.SafetyZones.CountSafe() == 0).GetRandom() ?? _info.Nodes.GetRandom();
        if (_node == null)
        {
          _clicker.Remove();
          return;
        }
        _transform.position = (Vector3)_node.position;
      }
      else
        _transform.position = _bounds.GetRandomPoint();

      if (_maxTries <= 0)
        break;

      foreach (var _other in objects)
      {
        // Compares squared distance, so 1f means one world unit.
        if ((_other.transform.position - _transform.position).sqrMagnitude > 1f)
          continue;

        _repeat = true;
        _maxTries--;
        break;
      }

      if (!_repeat)
        break;
    }

    _clicker.Init(_info.Group.Group, _info.Info, this, _bounds);
    // Counts this placement against the prefab group.
    _info.Group.Group.Usages += 1;
    objects.Add(_clicker);
  }

  public void Deactivate(ClickerObject _obj)
  {
    objects.Remove(_obj);
  }

  public void Clear()
  {
    // The fill stops with the clear; the next Activate starts it again.
    if (activationRoutine != null)
      StopCoroutine(activationRoutine);
    activationRoutine = null;
    if (objects == null)
      return;
    // Remove takes each pickup out of this list and back to its pool.
    for (int _i = objects.Count - 1; _i >= 0; _i--)
      objects[_i].Remove();
    objects.Clear();
  }

  /// <summary>
  /// The saved array holds only indexes and bounds, and the prefab groups themselves are looked up
  /// again after loading.
  /// </summary>
  public void OnBeforeSerialize()
  {
    index = Index;
    groupIndexes = new Savedata[Groups.Count];
    for (int _i = 0; _i < Groups.Count; _i++)
      groupIndexes[_i] = new Savedata(Groups[_i]);
  }
  public void OnAfterDeserialize()
  {
    // With no owner the serialized Groups list is left as it is, since groups could not resolve
    // their prefab group.
    if (owner == null)
      return;
    Groups = new List<ClickerGroup>(groupIndexes.Length);
    foreach (var _data in groupIndexes)
      Groups.Add(new ClickerGroup(this, _data.GroupIndex, _data.GotCollider ? _data.Collider : (Bounds?)null, _data.CheckWalkable));
  }

  [Serializable]
  private struct Savedata
  {
    public Savedata(int _groupIndex, Bounds? _collider, bool _checkWalkable)
    {
      GroupIndex = _groupIndex;
      GotCollider = _collider.HasValue;
      Collider = _collider.HasValue ? _collider.Value : new Bounds();
      CheckWalkable = _checkWalkable;
    }

    public Savedata(ClickerGroup _group)
    {
      if (_group == null)
      {
        // A null group is saved with index -1 and no collider.
        GroupIndex = -1;
        Collider = new Bounds();
        GotCollider = false;
        CheckWalkable = false;
        return;
      }
      GroupIndex = _group.GroupIndex;
      if (_group.Collider.HasValue)
      {
        Collider = _group.Collider.Value;
        GotCollider = true;
        CheckWalkable = _group.CheckWalkable;
      }
      else
      {
        Collider = new Bounds();
        GotCollider = false;
        CheckWalkable = _group.CheckWalkable;
      }
    }

    public int GroupIndex;
    public Bounds Collider;
    public bool CheckWalkable;
    public bool GotCollider;
  }
  public class ClickerGroup
  {
    [SerializeField]
    private ClickerArea owner;
    private ClickerManager.PrefabGroup cached;
    public Bounds? Collider;
    public bool CheckWalkable;
    [SerializeField]
    private int groupIndex = -1;
    
    public ClickerGroup(ClickerArea _owner)
    {
      owner = _owner;
      Group = null;
      Collider = null;
    }

    public ClickerGroup(ClickerArea _owner, int _index, Bounds? _collider, bool _checkWalkable) // Чтобы не перезаписывать
    {
      owner = _owner;
      groupIndex = _index;
      Collider = _collider;
      CheckWalkable = _checkWalkable;
    }

    public ClickerGroup(ClickerArea _owner, ClickerManager.PrefabGroup _group, Bounds? _collider, bool _checkWalkable)
    {
      owner = _owner;
      Group = _group;
      Collider = _collider;
      CheckWalkable = _checkWalkable;
    }

    public ClickerManager.PrefabGroup Group
    {
      get
      {
        // A lookup that returns null is not cached, so it is tried again on the next read.
        if (cached == null)
          cached = owner != null ? owner.Owner.FindGroup<ClickerManager.PrefabGroup>(groupIndex) : null;
        return cached;
      }
      // Only the index is stored, and the cache is dropped so the next get resolves again;
      // assigning a group with the same index does nothing.
      set
      {
        int _id = value != null ? value.Index : -1;
        if (_id == groupIndex)
          return;
        groupIndex = _id;
        cached = null;
      }
    }
    public int GroupIndex { get { return groupIndex; } }

    public Bounds GetCollider()
    {
      return Collider ?? AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder;
    }
  }

  private class ParsedInfo
  {
    public ClickerGroup Group;
    public ClickerManager.ClickerObjectInfo Info;
    public List<GraphNode> Nodes;

    public ParsedInfo(ClickerGroup _group, ClickerManager.ClickerObjectInfo _info)
    {
      Group = _group;
      Info = _info;
    }
  }
}
