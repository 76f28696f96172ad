using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// A button's click as the prefab wires it in the editor: its Button calls the named method of
    /// the target component (a list row's own script). Kept as data, so every copy of the prefab
    /// wires its own button to its own row.
    /// </summary>
    public class ButtonCall : MonoBehaviour
    {
        [SerializeField] public Component target;
        [SerializeField] public string method;

        private void Awake()
        {
            var button = GetComponent<Button>();
            if (button == null || target == null || string.IsNullOrEmpty(method)) return;
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (info == null)
            {
                Debug.LogWarning("ButtonCall: " + target.GetType().Name + " has no method " + method);
                return;
            }
            button.onClick.AddListener(() => info.Invoke(target, null));
        }
    }
}
