using Pathfinding;

namespace Mimenia.SDK.Fences
{
    /// <summary>
    /// The nav grid cell a fence piece stands on.
    /// </summary>
    public class FenceTile
    {
        public readonly GraphNode Node;

        public FenceTile(GraphNode _node)
        {
            Node = _node;
        }
    }
}
