// Stand-in for the NaughtyAttributes inspector attributes: the game's file imports the namespace and uses none of them.
using System;

namespace NaughtyAttributes
{
    /// <summary>Shows a field in the inspector only when the named condition holds; there is no inspector here.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition)
        {
            Condition = condition;
        }

        public string Condition { get; private set; }
    }
}
