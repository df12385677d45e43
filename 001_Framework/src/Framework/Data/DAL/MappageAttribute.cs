/*
 * Repeatable property attribute holding a DbName string and an SgbdEnum value.
 */
using System;
using Framework.Commun.Config;


namespace Framework.Data.DAL
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class MappageAttribute : Attribute
    {
        public string DbName { get; set; }

        public SgbdEnum SGBD { get; set; }
    }
}
