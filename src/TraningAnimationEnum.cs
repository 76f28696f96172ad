// The training animations; each name is both the Animator state and the locale key of the title.
public enum TraningAnimationEnum
{
	Tap,
	Drag,
	Swipe,
	Zoom
}
