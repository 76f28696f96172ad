using System;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// What an entity gets at a level.
    /// </summary>
    [Serializable]
    public class EntityLevelData
    {
        public byte Level;
    }
}
