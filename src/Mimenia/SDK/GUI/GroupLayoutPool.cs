using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// The elements of a layout group, reused: the first ones are in use since the last Clear, the
    /// rest wait switched off. New elements are copies of the first child.
    /// </summary>
    [RequireComponent(typeof(GridLayoutGroup))]
    public class GroupLayoutPool : MonoBehaviour
    {
        private readonly List<Transform> elements = new List<Transform>();
        private int used;
        private bool collected;
        private string rowName;

        /// <summary>
        /// The element at that place. A missing one is made when _create is set (and the ones
        /// before it with it), otherwise the result is null.
        /// </summary>
        public Transform getElement(int _index, bool _create = true, bool _activate = true)
        {
            Collect();
            if (_index < 0) return null;
            if (_index >= used)
            {
                if (!_create) return null;
                while (elements.Count <= _index) elements.Add(MakeElement());
                for (int i = used; i < _index; i++) elements[i].gameObject.SetActive(true);
                used = _index + 1;
            }
            Transform element = elements[_index];
            if (_activate) element.gameObject.SetActive(true);
            return element;
        }

        public void Clear()
        {
            Collect();
            foreach (Transform element in elements) element.gameObject.SetActive(false);
            used = 0;
        }

        // The children the group came with are its first elements; the active ones at the start
        // are in use.
        private void Collect()
        {
            if (collected) return;
            collected = true;
            foreach (Transform child in transform) elements.Add(child);
            rowName = elements.Count > 0 ? elements[0].name : "Element";
            used = 0;
            while (used < elements.Count && elements[used].gameObject.activeSelf) used++;
        }

        // Copies are named by their place (the first child "Row", then "Row1", "Row2" ...), so that
        // each can be told apart by its path.
        private Transform MakeElement()
        {
            if (elements.Count == 0)
            {
                var go = new GameObject(rowName);
                go.transform.SetParent(transform, false);
                return go.transform;
            }
            GameObject copy = Instantiate(elements[0].gameObject, transform, false);
            copy.name = rowName + elements.Count;
            return copy.transform;
        }
    }
}
