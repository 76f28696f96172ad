using System;

// A GUI element that reports its opening and closing to its own listeners and, by type, to
// everyone listening for any element of that type.
public abstract class GUIElement<T> : GUIElementBase where T : GUIElement<T>
{
	public static event Action<T> OnOpened;
	public static event Action<T> OnClosed;

	protected void MarkOpened()
	{
		if (onThisOpened != null)
			onThisOpened();
		if (OnOpened != null)
			OnOpened((T)this);
	}

	protected void MarkClosed()
	{
		if (onThisClosed != null)
			onThisClosed();
		if (OnClosed != null)
			OnClosed((T)this);
	}
}
