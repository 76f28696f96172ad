// Stand-in for the A* Pathfinding Project: the AstarPath scene component and its AstarData, holding one grid graph.
using System;
using UnityEngine;
using Pathfinding;

// The scene's pathfinding object. The grid settings are serialized fields so the scene's data can set them; the grid is
// scanned on first access to astarData.gridGraph and again whenever the settings have changed since (the host fills the
// fields after Awake has run). The defaults cover the square (0, 0)-(64, 64) with cells of one unit whose edges lie on whole numbers.
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public int width = 64;
    public int depth = 64;
    public float nodeSize = 1f;
    public Vector3 center = new Vector3(32f, 0f, 32f);

    public AstarData astarData { get; private set; }

    void Awake()
    {
        active = this;
        astarData = new AstarData(this);
    }

    void OnDestroy()
    {
        if (ReferenceEquals(active, this)) active = null;
    }

    public void Scan() => (astarData ??= new AstarData(this)).Scan();
}

namespace Pathfinding
{
    public class AstarData
    {
        readonly AstarPath owner;
        GridGraph graph;
        (int w, int d, float size, Vector3 c) scanned;

        public AstarData(AstarPath owner) { this.owner = owner; }

        public GridGraph gridGraph
        {
            get
            {
                if (graph == null || scanned != (owner.width, owner.depth, owner.nodeSize, owner.center)) Scan();
                return graph;
            }
        }

        public void Scan()
        {
            scanned = (owner.width, owner.depth, owner.nodeSize, owner.center);
            graph = new GridGraph(owner.width, owner.depth, owner.nodeSize, owner.center);
        }
    }
}
