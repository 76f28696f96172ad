using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Holds a walking path in a model. An empty path is made from the child transforms: one point
    /// per child (its local scale x and z as the area), each linked to its neighbours in a ring.
    /// </summary>
    public class UnitPathMono : MonoBehaviour
    {
        public UnitPath Path = new UnitPath();

        private void Awake()
        {
            if (Path == null)
                Path = new UnitPath();
            if (Path.Nodes.Count == 0)
            {
                int count = transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    Transform child = transform.GetChild(i);
                    var node = new UnitPath.Node
                    {
                        Point = new UnitPath.Point { Center = child.localPosition, Size = new Vector2(child.localScale.x, child.localScale.z) }
                    };
                    if (count > 1)
                    {
                        node.Links.Add((i + 1) % count);
                        node.Links.Add((i + count - 1) % count);
                    }
                    Path.Nodes.Add(node);
                }
            }
            Path.SetRoot(transform);
        }
    }
}
