/*
 * Scene-object helpers: switching a group of GameObjects on or off, and destroying every object
 * that carries a given component.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.Tools
{
    public static class Helper
    {
        public static void SetActiveGameObjects(IList<GameObject> objects, bool active)
        {
            foreach (GameObject gameObject in objects)
            {
                // SetActive is called only when the state actually changes.
                if (gameObject.activeSelf != active)
                {
                    gameObject.SetActive(active);
                }
            }
        }

        public static void DestroyChildsOfGameObject<T>(GameObject go) where T : MonoBehaviour
        {
            // Passing true also returns components on inactive children and on go itself, so go is
            // destroyed too if it has T.
            T[] components = go.GetComponentsInChildren<T>(true);
            for (int i = 0; i < components.Length; i++)
            {
                Object.Destroy(components[i].gameObject);
            }
        }
    }
}
