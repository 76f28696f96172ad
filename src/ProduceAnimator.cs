/*
 * Plays the "start" and "end" states on a serialized character Animator; subclasses may override
 * both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProduceAnimator : MonoBehaviour
{
    [SerializeField]
    protected Animator personage;

    public virtual void StartAnimate()
    {
        personage.Play("start");
    }

    public virtual void StopAnimate()
    {
        personage.Play("end");
    }
}
