using System;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Animator state played for an entity state index.
    /// </summary>
    [Serializable]
    public struct AnimState
    {
        public byte Index;
        public string Name;

        public AnimState(byte _index, string _name)
        {
            Index = _index;
            Name = _name;
        }
    }
}
