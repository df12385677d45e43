/*
 * Reads an attribute placed on an enum member, finding the member by the value's ToString name. A
 * value with no named member makes First throw, and a member without the attribute yields null.
 */
using System;
using System.Linq;
using System.Reflection;

namespace ParseurDicoDR
{
    public static class Extension
    {
        public static TAttribute GetAttribute<TAttribute>(this Enum enumValue) where TAttribute : Attribute
        {
            return enumValue.GetType()
                            .GetMember(enumValue.ToString())
                            .First()
                            .GetCustomAttribute<TAttribute>();
        }
    }
}
