/*
 * Mirrors this component's enabled state onto the serialized trans object's active state.
 */
using UnityEngine;

public class ZoneBorder : MonoBehaviour
{
    [HideInInspector, SerializeField]
    private Transform trans;
    private void OnEnable()
    {
        trans.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        trans.gameObject.SetActive(false);
    }
}
