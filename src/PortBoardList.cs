/*
 * One board slot: its GameObject's active flag is the slot's visibility, and a tick sprite marks
 * it ready.
 */
using UnityEngine;

public class PortBoardList : MonoBehaviour
{
    public SpriteRenderer tick;

    public bool Active
    {
        get { return gameObject.activeSelf; }
        set
        {
            gameObject.SetActive(value);
        }
    }

    public void Avaliable(bool value)
    {
        if (!Active) Active = true;
        tick.enabled = value;
    }
}
