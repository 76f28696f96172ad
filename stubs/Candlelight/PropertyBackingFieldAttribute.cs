// Stand-in for Candlelight's Property Backing Field: marks a serialized field as the backing field of a property.
using System;

namespace Candlelight
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class PropertyBackingFieldAttribute : Attribute
    {
        public string PropertyName { get; }
        public PropertyBackingFieldAttribute(string propertyName) { PropertyName = propertyName; }
    }
}
