/*
 * Declares an entity type that adds no behaviour to EntityBase.
 */
using Mimenia.SDK.Entities;

public class EntityDefault : EntityBase
{

}
