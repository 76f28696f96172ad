/*
 * Clears a box-shaped area when the player's version changes. Entities inside are destroyed if
 * they are clickers or garbage and moved to storage otherwise; then the path and road points
 * inside are deleted. The area is the BoxCollider's center and size, placed at this object's
 * position. Listed entity IDs, and road or path points near listed positions, are left alone. A
 * tutorial starts when something was moved to storage for the current player.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Entities.Data;
using Mimenia.SDK.Road;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using Vectrosity;

using Utility = Mimenia.SDK.Utility;

/// <summary>
/// Освобождает область: переносит сущности на склад и удаляет дороги и пути внутри неё
/// </summary>
[ExecuteInEditMode]
public class VCFreeArea : VCReactor
{
    #region public fields
    public BoxCollider Collider;
    public ushort[] EntitiesToIgnore;
    [Tooltip("Запускать сценку если какая-то сущность была перенесена на склад")]
    public Tutorial LaunchOnTrigger;
    public List<Vector3> RoadsToIgnore = new List<Vector3>();
    public List<Vector3> PathToIgnore = new List<Vector3>();
    #endregion

    #region protected methods

    protected override void OnVersionChanged(Player _player)
    {
        bool bIsAdded = false;
        // The loop runs over a ToList copy, so removing entities during the loop does not change
        // the sequence being enumerated.
        foreach (EntityBase entity in _player.Entities.GetEntities().ToList())
        {
            if (EntitiesToIgnore.Contains(entity.ID) || !IsInside(entity.ViewObjectPosition)) continue;
            switch (entity.EntityData.Category)
            {
                case EntityCategory.Clicker:
                case EntityCategory.Garbage:
                    entity.Destroy(false, true);
                    break;
                default:
                    _player.Entities.AddEntityInStorage(entity);
                    bIsAdded = true;
                    break;
            }
        }
        List<RoadPoint> pointsToRemove = new List<RoadPoint>();
        foreach (RoadPoint roadPoint in Path.Instance.Points.Values)
        {
            if (IsInside(roadPoint, PathToIgnore)) pointsToRemove.Add(roadPoint);
        }
        Path.Instance.Delete(pointsToRemove);
        // The same list is reused for the road points once the path points are deleted.
        pointsToRemove.Clear();
        foreach (RoadPoint roadPoint in TheRoad.Instance.Points.Values)
        {
            if (IsInside(roadPoint, RoadsToIgnore)) pointsToRemove.Add(roadPoint);
        }
        TheRoad.Instance.Delete(pointsToRemove);
        if (bIsAdded)
        {
            if (LaunchOnTrigger != null && _player.IsCurrent()) LaunchOnTrigger.Begin();
        }
    }
    private bool IsInside(Vector3 _position)
    {
        // The bounds use the transform position plus the collider center and the raw size, so the
        // object's rotation and scale are ignored. With no collider, nothing counts as inside.
        return Collider != null && _position.IsInside(new Bounds(transform.position + Collider.center, Collider.size));
    }
    private bool IsInside(RoadPoint _point, List<Vector3> _ignoreList)
    {
        Vector3 point = _point.PointToWorld3D;
        foreach (Vector3 pointToIgnore in _ignoreList)
        {
            // A point within about 0.45 units of an ignore position is kept: a squared distance of
            // 0.2 is roughly 0.447 squared.
            if ((point - pointToIgnore).sqrMagnitude <= 0.2f) return false;
        }
        return IsInside(point);
    }
    
    #endregion

    void Reset()
    {
        // Reuses a BoxCollider on this object or a child, or adds one, and makes it a trigger.
        Collider = GetComponentInChildren<BoxCollider>() ?? gameObject.AddComponent<BoxCollider>();
        Collider.isTrigger = true;
    }
}
