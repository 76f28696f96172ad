namespace Mimenia.SDK.Rendering.Structs
{
    /// <summary>
    /// A range of sorting orders, both ends included.
    /// </summary>
    public struct SortingRange
    {
        public int Min;
        public int Max;

        public SortingRange(int _min, int _max)
        {
            Min = _min;
            Max = _max;
        }

        public bool Contains(int _order)
        {
            return _order >= Min && _order <= Max;
        }
    }
}
