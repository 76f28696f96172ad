using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Per-entity state of a component; serialized under the component's short name.
    /// </summary>
    public interface iComponentData
    {
        EntityBase Entity { get; }
        iComponentSettings GetSettings { get; }

        void OnStateChanged(byte _stateIndex);
        void OnViewEnable(EntityView _viewObject);
        void OnViewDisable();
        void Destroy();

        JsonObject Serialize();
        void Deserialize(JsonObject _data);
        string NameShort();
    }
}
