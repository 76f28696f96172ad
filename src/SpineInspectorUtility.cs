using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public abstract class SpineAttributeBase : PropertyAttribute {
	public string dataField = string.Empty;
	public string startsWith = string.Empty;
}

public class SpineAtlasRegion : PropertyAttribute {}
