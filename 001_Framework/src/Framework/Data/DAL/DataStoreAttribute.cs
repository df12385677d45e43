/*
 * Marker attribute for interfaces only, carrying no data or behavior.
 */
using System;

namespace Framework.Data.DAL
{
    [AttributeUsage(AttributeTargets.Interface)]
    public class DataStoreAttribute : Attribute
    {
        public DataStoreAttribute()
        {}
    }
}
