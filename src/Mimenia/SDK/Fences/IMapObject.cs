using UnityEngine;

namespace Mimenia.SDK.Fences
{
    /// <summary>
    /// An object that MapSimple places on a grid cell.
    /// </summary>
    public interface IMapObject
    {
        GameObject gameObject { get; }
        Transform transform { get; }
    }
}
