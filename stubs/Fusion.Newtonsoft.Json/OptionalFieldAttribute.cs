// Stand-in for the maker's Fusion.Newtonsoft.Json library (not served): marks a price field that
// is only present when the caller asks for it.
using System;

namespace Fusion.Newtonsoft.Json.OptionalFields
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class OptionalFieldAttribute : Attribute
    {
    }
}
