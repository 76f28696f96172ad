using System;
using UnityEngine;

// Marks a Vector3 or Vector3[] field as a world position to be placed by hand in the editor.
[AttributeUsage(AttributeTargets.Field)]
public class VectorPositionerAttribute : PropertyAttribute
{
}
