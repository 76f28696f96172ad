/*
 * Stores the Area passed to Set and a Position defaulting to (0.5, 0.5).
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZoneTag : MonoBehaviour
{
    [SerializeField]
    private Area owner;

    public Vector2 Position = new Vector2(0.5f, 0.5f);

    public void Set(Area _area)
    {
        owner = _area;
    }
}
