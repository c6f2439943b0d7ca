// Stand-in for the AdvancedInspector editor asset: its attributes only mark members for the
// inspector and do nothing at run time; UDictionary is a serializable dictionary.
using System;
using System.Collections.Generic;

namespace AdvancedInspector
{
    public delegate void GenericEventHandler();

    public interface IDataChanged
    {
        event GenericEventHandler OnDataChanged;
        void DataChanged();
    }

    public interface IInspectorRunning
    {
    }

    public enum RestrictDisplay { DropDown, Toolbox }

    [Serializable]
    public class UDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectAttribute : Attribute
    {
        public InspectAttribute() { }
        /// <summary>
        /// The priority and method name given here are dropped, as in every constructor of this
        /// file, whereas the asset's attribute keeps them so its inspector can order the member and
        /// call the named method.
        /// </summary>
        public InspectAttribute(int priority) { }
        public InspectAttribute(string methodName) { }
        public InspectAttribute(string methodName, int priority) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class GroupAttribute : Attribute
    {
        public int Priority { get; set; }
        public GroupAttribute(string name) { }
        /// <summary>
        /// The priority argument is dropped and does not set Priority, which stays 0 unless it is
        /// given by name; in the asset it sets the group's order.
        /// </summary>
        public GroupAttribute(string name, int priority) { }
        public GroupAttribute(string name, string style, int priority) { }
        public GroupAttribute(string name, float r, float g, float b, float a) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class ExpandableAttribute : Attribute
    {
        public bool Expandable { get; set; }
        public bool AlwaysExpanded { get; set; }
        public ExpandableAttribute() { }
        public ExpandableAttribute(bool expandable) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class RestrictAttribute : Attribute
    {
        public RestrictAttribute(string methodName) { }
        public RestrictAttribute(string methodName, RestrictDisplay display) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DisplayAsParentAttribute : Attribute
    {
        public DisplayAsParentAttribute() { }
        public DisplayAsParentAttribute(bool hideParent) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class BackgroundAttribute : Attribute
    {
        public BackgroundAttribute(float r, float g, float b) { }
        public BackgroundAttribute(float r, float g, float b, float a) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DescriptorAttribute : Attribute
    {
        public DescriptorAttribute(string name, string description) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class NoPickerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class CollectionAttribute : Attribute
    {
        public int MaxDisplayedItems { get; set; }
        public bool AlwaysExpanded { get; set; }
        public CollectionAttribute() { }
        public CollectionAttribute(bool sortable) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CreateDerivedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class AdvancedInspectorAttribute : Attribute
    {
        public AdvancedInspectorAttribute(bool inspectDefaultItems, bool showScript) { }
    }
}
