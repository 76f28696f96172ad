/*
 * Holds the single footpath network as a scene-wide instance, saved under its own key, apart from
 * the road's.
 */
using UnityEngine;

namespace Mimenia.SDK.Road
{
    /// <summary>
    /// The footpaths citizens walk on.
    /// </summary>
    public class Path : RoadNetwork
    {
        private static Path instance;

        public static Path Instance
        {
            get
            {
                // An existing Path in the scene is used first; a new object is made to hold one
                // only when none exists.
                if (instance == null)
                {
                    instance = FindObjectOfType<Path>();
                }
                if (instance == null)
                {
                    instance = new GameObject("Path").AddComponent<Path>();
                }
                return instance;
            }
        }

        protected override string SaveKey
        {
            get { return "path"; }
        }

        protected override void Awake()
        {
            instance = this;
            base.Awake();
        }
    }
}
