/*
 * Method attribute holding an optional name and a refresh flag; AllowMultiple lets one method
 * carry several.
 */
using System;

namespace ZalmeNo.Model
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class BindAttribute : Attribute
    {
        public BindAttribute(string name = null, bool refresh = false)
        {
            Name = name;
            Refresh = refresh;
        }

        public string Name { get; }

        public bool Refresh { get; }
    }
}
