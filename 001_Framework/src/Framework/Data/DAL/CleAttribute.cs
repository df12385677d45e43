/*
 * Property attribute with no data of its own that may be applied several times.
 */
using System;


namespace Framework.Data.DAL
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CleAttribute : Attribute
    {
    }
}
