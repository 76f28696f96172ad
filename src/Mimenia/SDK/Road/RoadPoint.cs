using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Road
{
    /// <summary>
    /// One tile of a road or path, at the centre of a nav grid cell.
    /// </summary>
    public class RoadPoint
    {
        public readonly Int3 Position;

        public RoadPoint(Int3 _position)
        {
            Position = _position;
        }

        public Vector3 PointToWorld3D
        {
            get { return (Vector3)Position; }
        }
    }
}
