using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Reading and writing the property values of elements: by dependency property or by name, the
    /// attached property groups of the library (conditions, chrome, transitions), and their string
    /// form in the extended properties (the Tag) of the saved XAML.
    /// </summary>
    public static class ExtensionMethods_PropertyValues
    {
        /// <summary>
        /// The attached property groups of the library that are not properties of the elements themselves
        /// </summary>
        static readonly Type[] _smCustomPropertyGroups = { typeof(ConditionProperties), typeof(ChromeProperties), typeof(TransitionProperties) };

        #region Property Access

        /// <summary>
        /// The value of the element's property of that name (as ApplyPropertyValue sets it), or its
        /// value of the dependency property where it has no such property (attached properties)
        /// </summary>
        public static object GetPropertyValue(this DependencyObject self, DependencyProperty d)
        {
            // The CLR property is preferred so its setter logic applies.
            PropertyInfo pi = self.GetType().GetProperty(d.Name);
            if (pi != null)
                return pi.GetValue(self, null);
            return self.GetValue(d);
        }

        /// <summary>
        /// The value of the element's property (public or not) of that name, or null if it has none
        /// </summary>
        public static object GetPropertyValue(this DependencyObject self, string name)
        {
            return self.TryGetNonPublicProperty(name);
        }

        /// <summary>
        /// Sets the properties common to all elements: those of the attached property groups.
        /// Returns false for any other property.
        /// </summary>
        public static bool ApplyCommonPropertyValue(this DependencyObject self, DependencyProperty d, object val)
        {
            if (!_smCustomPropertyGroups.Any(p => p.HasStaticFieldValue(d)))
                return false;
            self.SetValue(d, val);
            return true;
        }

        /// <summary>
        /// Sets on the element the values the source has of the dependency properties of a group (a
        /// class of attached properties such as TransitionProperties)
        /// </summary>
        public static void CopyPropertyGroupFrom(this DependencyObject self, Type group, DependencyObject source)
        {
            foreach (DependencyProperty d in group.EnumerateStaticFieldValues<DependencyProperty>())
            {
                object v = source.ReadLocalValue(d);
                // Only locally set values are copied; inherited and default values are left alone.
                if (v != DependencyProperty.UnsetValue)
                    self.SetValue(d, v);
            }
        }

        /// <summary>
        /// Sets the object's properties named as the dependency properties of a group to the values
        /// the bag holds for those names
        /// </summary>
        public static void ApplySyncPathGroup(this DependencyObject self, PropertyBag bag, Type group)
        {
            foreach (DependencyProperty d in group.EnumerateStaticFieldValues<DependencyProperty>())
            {
                object v = bag[d.Name];
                // Null and MultiplePropertyValue entries leave the property unchanged.
                if (v == null || v is MultiplePropertyValue)
                    continue;
                PropertyInfo pi = self.GetType().GetProperty(d.Name);
                // Missing or read-only properties are skipped rather than failing.
                if (pi == null || !pi.CanWrite)
                    continue;
                pi.SetValue(self, Value.SafeGetValue(pi.PropertyType, v), null);
            }
        }

        /// <summary>
        /// Calls the element's method (public or not) of that name
        /// </summary>
        public static object Call(this FrameworkElement self, string method, params object[] args)
        {
            return self.CallNonPublicMethod(method, args);
        }

        #endregion

        #region Custom Property Serialization

        /// <summary>
        /// Serialize: writes the values of the attached property groups of the element and of its
        /// logical decendents into their extended properties (the Tag), where saved XAML and the
        /// readers of documents find them. Unserialize: sets those properties again from the
        /// extended properties of a loaded element tree.
        /// </summary>
        public static void SerializeCustomProperties(this DependencyObject self, SerializationLoop loop)
        {
            if (self is FrameworkElement || self is FrameworkContentElement)
            {
                foreach (Type group in _smCustomPropertyGroups)
                {
                    foreach (DependencyProperty d in group.EnumerateStaticFieldValues<DependencyProperty>())
                    {
                        if (loop == SerializationLoop.Serialize)
                            SerializeCustomProperty(self, d);
                        else
                            UnserializeCustomProperty(self, d);
                    }
                }
            }
            // Children are visited even when this object is neither kind of element, so elements
            // below it are still handled.
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(self).OfType<DependencyObject>())
            {
                child.SerializeCustomProperties(loop);
            }
        }

        static void SerializeCustomProperty(DependencyObject self, DependencyProperty d)
        {
            object v = self.ReadLocalValue(d);
            // A binding or other expression is replaced by its current value so that value is
            // saved; a Style keeps its expression so a resource reference is saved by key.
            if (v is Expression && d.PropertyType != typeof(Style))
                v = self.GetValue(d);
            string s = null;
            // Only a Style property can still hold an expression here. If no string key is found,
            // s stays null and any stored string is removed.
            if (v is Expression)
            {
                // a resource reference: its key
                s = v.TryGetNonPublicProperty("ResourceKey") as string;
            }
            else if (v is Style)
            {
                // A style is saved by its resource name, looked up in the enclosing flow document
                // if there is one, else in the application resources. A style with no name clears
                // the stored string.
                FlowDocument flow = self as FlowDocument ?? self.FindLogicalAncestor<FlowDocument>();
                s = (flow != null ? flow.LookupResourceName(v) : CustomApplication.CurrentResources.LookupResourceName(v)) as string;
            }
            else if (v != null && v != DependencyProperty.UnsetValue)
            {
                s = TypeDescriptor.GetConverter(v.GetType()).ConvertToInvariantString(v);
            }
            if (s != null)
                self.SetExtendedProperty(d.Name, s);
            else if (self.GetExtendedProperty(d.Name) != null)
                self.SetExtendedProperty(d.Name, null);
        }

        static void UnserializeCustomProperty(DependencyObject self, DependencyProperty d)
        {
            string s = self.GetExtendedProperty(d.Name);
            if (s == null)
                return;
            // A style is restored as a resource reference by its saved key, so it follows later
            // changes to that resource.
            if (d.PropertyType == typeof(Style))
            {
                // Only FrameworkElement and FrameworkContentElement reach this method, so the else
                // branch always has a FrameworkContentElement.
                if (self is FrameworkElement)
                    (self as FrameworkElement).SetResourceReference(d, s);
                else
                    (self as FrameworkContentElement).SetResourceReference(d, s);
                return;
            }
            // The invariant culture matches the one used when saving, so the text reads back the
            // same on any locale.
            self.SetValue(d, TypeDescriptor.GetConverter(d.PropertyType).ConvertFromInvariantString(s));
        }

        #endregion
    }
}
