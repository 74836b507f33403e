using System;

namespace EVLAVIK
{
    /// <summary>
    /// Names the property of a type whose number the marked enum's values stand for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class PropertyToEnumAttribute : Attribute
    {
        public PropertyToEnumAttribute(Type type, string propertyName)
        {
            Type = type;
            PropertyName = propertyName;
        }

        public Type Type { get; }

        public string PropertyName { get; }
    }
}
