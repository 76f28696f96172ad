using System;
using System.Collections.Generic;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// The keys the value filter offers, with their default text.
    /// </summary>
    [Serializable]
    public class FilterValuesGlobalData
    {
        public List<FilterValuesLocalData.Value> Keys = new List<FilterValuesLocalData.Value>();
    }
}
