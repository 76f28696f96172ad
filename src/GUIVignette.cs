/*
 * Fades an Image in and out by tweening its alpha through a FloatLinearTweener. The first instance
 * to wake becomes the static Main that Show and Hide forward to. Awake must run before any fade so
 * the tweener's value reaches the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIVignette : MonoBehaviour 
{
	[SerializeField]
	public Image Image;

	[SerializeField]
	public FloatLinearTweener Alpha;

	public static GUIVignette Main;

	float visibleAlpha;

	void Awake()
	{
		if (Main == null)
			Main = this;

		// Captures the authored alpha as the target for DoShow before it may be zeroed below.
		visibleAlpha = Image.color.a;

		// A disabled image starts fully transparent, so a later show fades up from zero.
		if (!Image.enabled)
		{
			Color c = Image.color;
			c.a = 0f;
			Image.color = c;
		}

		{
			Alpha.from = Image.color.a;

			Alpha.onApplyValue += (float _value)=>
			{
				Color c = Image.color;
				c.a = _value;
				Image.color = c;
			};
		}
		
	}

	public static void Show(float _speed = 1f)
	{
		if (Main != null)
			Main.DoShow(_speed);
	}

	public static void Hide(float _speed = 1f)
	{
		if (Main != null)
			Main.DoHide(_speed);
	}

	public void DoShow(float _speed = 1f)
	{
		Image.enabled = true;

		// Starting from the current value lets a show interrupt a half-finished hide without a
		// jump.
		Alpha.from = Alpha.value;
		Alpha.to = visibleAlpha;
		// Drops the handler DoHide attaches, so a show interrupting a hide does not switch the
		// image off when it finishes.
		Alpha.onFinished = null;

		Alpha.forwardSpeed = _speed;
		Alpha.reverseSpeed = _speed;

		Alpha.ResetToBeginning ();
		Alpha.PlayForward();
	}

	public void DoHide(float _speed = 1f)
	{
		// Kept on while fading out; the finish handler turns it off.
		Image.enabled = true;

		Alpha.from = Alpha.value;
		Alpha.to = 0f;

		Alpha.forwardSpeed = _speed;
		Alpha.reverseSpeed = _speed;

		// reset when off
		Alpha.onFinished += (bool _direction)=>
		{
			Image.enabled = false;
		};

		Alpha.ResetToBeginning ();
		Alpha.PlayForward();
	}

	// COMPONENT ===============================================================

	void Reset()
	{
		// ?? would pass the editor's stand-in for a missing component, which only == null sees.
		Image = GetComponent<Image> ();
		if (Image == null) Image = gameObject.AddComponent<Image> ();
		Alpha = GetComponent<FloatLinearTweener> ();
		if (Alpha == null) Alpha = gameObject.AddComponent<FloatLinearTweener> ();
	}


}
