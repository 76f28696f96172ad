/*
 * Holds an entity's id and keeps the shared settings' maxId at least as large as any id assigned.
 */
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
public class ComponentEntityIdData : ComponentDataBase<ComponentEntityId, ComponentEntityIdSettings>
{
  [SerializeField]
  [ReadOnlyInt32(nameof (Id))]
  private int m_id;

  public int Id
  {
    get => this.m_id;
    set
    {
      this.m_id = value;
      // maxId only rises: setting 7 with maxId 12 leaves 12, and setting 15 makes it 15.
      if (value <= this.Settings.maxId)
        return;
      this.Settings.maxId = this.m_id;
    }
  }

  public override JsonObject Serialize()
  {
    JsonObject jsonObject = base.Serialize();
    jsonObject.Add("id", this.Id);
    return jsonObject;
  }

  public override void Deserialize(JsonObject _data)
  {
    object obj;
    _data.TryGetValue("id", out obj);
    // A missing id key leaves the current id, and base data is not read.
    if (obj == null)
      return;
    this.Id = (int) obj;
  }
}
}
