// Stand-in for the maker's Fusion.Newtonsoft.Json library (not served): marks a collection that is
// written as [] rather than left out when empty.
using System;

namespace Fusion.Newtonsoft.Json.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SerializeEmptyArrayAttribute : Attribute
    {
    }
}
