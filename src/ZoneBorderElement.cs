/*
 * Base for border pieces that each side sets up through Init, which returns a float; Reset fills
 * Trans and Renderer, reusing a child SpriteRenderer or adding one, and Choose returns a random
 * pick among its arguments.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ZoneBorderElement : MonoBehaviour
{
    #region Fields
    [HideInInspector, SerializeField]
    protected Transform Trans;
    [HideInInspector, SerializeField]
    public SpriteRenderer Renderer;

    #endregion

    public Arrange ArrangeType;

    public enum Arrange
    {
        NotChanged, // Не Трогать
        Stretch, // Растянуть
        Fit // Подогнать
    }

    protected virtual void Reset()
    {
        Trans = transform;
        Renderer = GetComponentInChildren<SpriteRenderer>() ?? gameObject.AddComponent<SpriteRenderer>();
    }

    public enum Side
    {
        BackLeft,
        BackRight,
        FrontRight,
        FrontLeft
    }

    public abstract float Init(Side _side);

    protected T Choose<T>(params T[] _values)
    {
        return _values.GetRandom();
    }

}
