/*
 * An entity view that shows one sprite and can mirror it along X. A builder shows the icon of the
 * entity it is building, and any other entity shows its own data icon. When no TargetImage is
 * assigned, both setters do nothing.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

public class HouseView : MonoBehaviour, IEntityView
{
	[SerializeField] private SpriteRenderer TargetImage;

	public void SetImage(Sprite _sprite)
	{
		if (TargetImage != null) TargetImage.sprite = _sprite;
	}

	public void SetFlip(bool _isFlipped)
	{
		if (TargetImage != null) TargetImage.transform.localScale = _isFlipped ? new Vector3(-1, 1, 1) : Vector3.one;
	}

	public void Init(EntityBase _base, EntityData _data)
	{
		if (!(_base is EntityBuilder))
		{
			SetImage(_data.icon);
		}
		else
		{
			SetImage(((EntityBuilder)_base).Entity.icon);
		}
	}

}
