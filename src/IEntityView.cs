using Mimenia.SDK.Entities;

// A part of an entity's view object that is set up with the entity and its data when the view is
// created.
public interface IEntityView
{
	void Init(EntityBase _entity, EntityData _data);
}
