// Stands in for Advanced Inspector's editor attributes (inspector grouping only).
using System;

namespace AdvancedInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
    public class GroupAttribute : Attribute
    {
        public GroupAttribute(string name, bool expandable = true) { }
    }
}
