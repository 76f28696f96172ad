/*
 * Tweens this object's color to a target over half a second. When the tween finishes, it calls the
 * main interface's population change handler. Earlier finish callbacks are cleared first, so only
 * one handler is attached at a time.
 */
using UnityEngine;

public class PeopleTween : MonoBehaviour
{

    private TweenColor tweenColor;

    private void Awake()
    {
        if (!tweenColor)
        {
            tweenColor = gameObject.AddComponent<TweenColor>();
        }
    }

    public void StartTween(Color color)
    {
        if (!tweenColor)
        {
            return;
        }
        tweenColor.onFinished.Clear ();
        tweenColor.onFinished.Add(new EventDelegate(()=> { UIMainInterface.MainInterface.Population_OnValuesGlobalChanged();}));
        TweenColor.Begin(gameObject, .5f, color);
    }

}
