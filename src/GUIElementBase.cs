/*
 * Abstract base for GUI elements that exposes opened and closed events, which forward to protected
 * delegate fields that subclasses invoke.
 */
using UnityEngine;
using System;

public abstract class GUIElementBase : MonoBehaviour
{
    protected Action onThisOpened;
    public event Action OnThisOpened
    {
        add
        {
            onThisOpened += value;
        }
        remove
        {
            onThisOpened -= value;
        }
    }

    protected Action onThisClosed;
    public event Action OnThisClosed
    {
        add
        {
            onThisClosed += value;
        }
        remove
        {
            onThisClosed -= value;
        }
    }
}
