/*
 * Hands out ascending ids starting from START_ID.
 */
namespace Mimenia.SDK.Entities
{
public class ComponentEntityIdSettings : ComponentSettingsBase
{
  public int maxId;
  public short START_ID = 10;

  public int GetNextId()
  {
    // With START_ID 10, a maxId of 0 gives 10, then 11, then 12.
    if (this.maxId < this.START_ID)
      this.maxId = this.START_ID;
    else
      ++this.maxId;
    return this.maxId;
  }
}
}
