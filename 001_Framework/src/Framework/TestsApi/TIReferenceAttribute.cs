/*
 * Class-level marker naming another integration test class whose host this test depends on. It may
 * be repeated and is inherited.
 */
using System;

namespace Framework.TestsApi
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class TIReferenceAttribute : Attribute
    {
        public TIReferenceAttribute(Type typeTIDependant)
        {
            TypeTIDependant = typeTIDependant;
        }
        public Type TypeTIDependant { get; }
    }
}
