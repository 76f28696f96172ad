/*
 * Represents one fence tile on the map. It registers itself with the map through Set, unregisters
 * when destroyed, and passes taps to HouseFenceBuilder. It can switch its child sprite between the
 * door and fence sprites. Tile must be assigned before Set, which reads the tile's node position.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Mimenia.SDK.Fences
{
    public class FenceView : MonoBehaviour, IClickable, IMapObject
    {
        /// <summary>
        /// Fixed footprint reported through Size: half a unit on x and z and none in height.
        /// </summary>
        private static readonly Vector3 size = new Vector3(0.5f, 0, 0.5f);
       private void OnTap()
        {
            HouseFenceBuilder.Instance.OnClick(this);
        }

        [SerializeField] private Sprite Door;
        [SerializeField] private Sprite Fence;

        public FenceTile Tile;

        public bool SetDoor() {
            // Without a door sprite the sprite stays unchanged and false is returned, so callers
            // can tell whether a door was placed.
            if (Door != null)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = Door;
                return true;
            }
            return false;
        }

        public void SetFence() { 
            if (Fence != null)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = Fence;
            }
        }

        public void Set()
        {
             MapSimple.Instance.ObjectPut(this, Tile.Node.position, -1);
        }

        private void OnDestroy()
        {
            MapSimple.Instance.ObjectRemove(this);
        }

        /// <summary>
        /// These explicit members expose the MonoBehaviour's own gameObject and transform through
        /// IMapObject. The flags mark every fence as clickable and static.
        /// </summary>
        GameObject IMapObject.gameObject { get { return gameObject; } }
        Transform IMapObject.transform { get { return transform; } }
        public Vector3 Size { get { return size; } }
        public bool IsClickable { get { return true; } }
        public bool IsDynamic { get { return false; } }
        void IClickable.OnTap() { OnTap(); }
    }
}
