/*
 * Component giving entities a numeric id, named ID in both its short and full forms.
 */
namespace Mimenia.SDK.Entities
{
public class ComponentEntityId : ComponentBase<ComponentEntityIdSettings, ComponentEntityIdData>
{
  public override string NameShort() => "ID";

  public override string NameFull() => "ID";
}
}
