// Stand-in for the scanner host's plug-in SDK (PluggableScannerBase): the attributes plug-ins mark
// their members with. InfoField members are saved to and loaded from the scanner's and scan's info files;
// the script attributes describe the script commands a plug-in offers.
using System;

namespace PluggableScannerBase
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InfoFieldAttribute : Attribute
    {
        public string name { get; private set; }
        /// <summary>For arrays and lists: the element name of each item.</summary>
        public string itemName { get; private set; }
        public InfoFieldAttribute(string name) { this.name = name; }
        public InfoFieldAttribute(string name, string itemName) { this.name = name; this.itemName = itemName; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ProfileOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class RegisterScriptMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CategoryAttribute : Attribute
    {
        public string category { get; private set; }
        public CategoryAttribute(string category) { this.category = category; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class DescriptionAttribute : Attribute
    {
        public string description { get; private set; }
        public DescriptionAttribute(string description) { this.description = description; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ParameterAttribute : Attribute
    {
        public string name { get; private set; }
        public string description { get; private set; }
        public string example { get; private set; }
        public ParameterAttribute(string name, string description, string example)
        {
            this.name = name;
            this.description = description;
            this.example = example;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ReturnsAttribute : Attribute
    {
        public string description { get; private set; }
        public ReturnsAttribute(string description) { this.description = description; }
    }
}
