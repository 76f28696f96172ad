using System;

namespace Mimenia.SDK.Entities
{
    public enum UpdateEvent : byte
    {
        Noone,
        EveryFrame
    }

    /// <summary>
    /// Tells how often a component's data is updated; components without it update every frame.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ComponentUpdateAttribute : Attribute
    {
        public readonly UpdateEvent Event;

        public ComponentUpdateAttribute(UpdateEvent _event)
        {
            Event = _event;
        }
    }
}
