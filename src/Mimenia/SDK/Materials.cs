/*
 * Caches one shared material per MaterialType, built from the shader named "UI/" plus the type
 * name, such as "UI/Grayscale".
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	public enum MaterialType
	{
		Grayscale
	}

	// Shared interface materials, one per kind, made on first use.
	public static class Materials
	{
		private static readonly Dictionary<MaterialType, Material> made = new Dictionary<MaterialType, Material>();

		public static Material Get(MaterialType _type)
		{
			Material material;
			// A cached material that was destroyed compares equal to null in Unity, so it is built
			// again.
			if (!made.TryGetValue(_type, out material) || material == null)
			{
				material = new Material(Shader.Find("UI/" + _type));
				material.name = _type.ToString();
				made[_type] = material;
			}
			return material;
		}
	}
}
