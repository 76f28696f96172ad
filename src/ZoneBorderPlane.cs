/*
 * Base for planes sized to fit a box between two corners.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ZoneBorderPlane : MonoBehaviour
{
    public abstract void SetSize(Vector3 _min, Vector3 _max);
}
