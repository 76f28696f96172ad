/*
 * Inspector attributes that carry a display name for a field. The abstract base stores the name,
 * and the three subclasses differ only by type, so a property drawer can tell them apart.
 */
using UnityEngine;

namespace Mimenia.SDK.Tools
{
    public abstract class ReadOnlyPropertyAttribute : PropertyAttribute
    {
        public string Displayname { get; private set; }

        public ReadOnlyPropertyAttribute(string displayName)
        {
            Displayname = displayName;
        }
        
    }

    public class ReadOnlyObjectAttribute : ReadOnlyPropertyAttribute
    {
        public ReadOnlyObjectAttribute(string displayName) : base(displayName) {}
    }

    public class ReadOnlyInt32Attribute : ReadOnlyPropertyAttribute
    {
        public ReadOnlyInt32Attribute(string displayName) : base(displayName) {}
    }

    public class ReadOnlyVector3Attribute : ReadOnlyPropertyAttribute
    {
        public ReadOnlyVector3Attribute(string displayName) : base(displayName) {}
    }
}
