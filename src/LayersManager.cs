// Layer numbers of the scene's physics layers.
public static class LayersManager
{
	public const int defaultLayer = 0;
	public const int uiLayer = 5;
	// Objects on this layer take clicks ahead of the buildings under them.
	public const int clickerLayer = 8;
}
