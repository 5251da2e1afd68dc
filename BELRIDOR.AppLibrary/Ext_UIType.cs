using System;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// The kind of document element an element stands for (a matrix table, an index keyword...),
    /// told by its "ControlType" extended property or by the name of its style.
    /// </summary>
    public static class ExtensionMethods_UIType
    {
        /// <summary>
        /// The "ControlType" extended property wins over the style name, and both are matched to
        /// the enum ignoring case. Anything else, including objects that are neither framework
        /// elements nor framework content elements, counts as Standard.
        /// </summary>
        public static UIType GetUIType(this DependencyObject self)
        {
            UIType result;
            if (self is FrameworkElement || self is FrameworkContentElement)
            {
                if (Enum.TryParse(self.GetExtendedProperty("ControlType"), true, out result))
                    return result;
                object style = null;
                if (self is FrameworkElement)
                    style = (self as FrameworkElement).LookupStyleName();
                else
                    style = (self as FrameworkContentElement).GetStyleReference();
                // A style reference that is not a string, or a name that is no UIType member,
                // falls through to Standard.
                if (style is string && Enum.TryParse(style as string, true, out result))
                    return result;
            }
            return UIType.Standard;
        }

        /// <summary>
        /// The name of the element's kind for the user: the kind, or the element's type for a standard element
        /// </summary>
        public static string GetUITypeName(this DependencyObject self)
        {
            UIType type = self.GetUIType();
            if (type == UIType.Standard)
                return self.GetType().Name.CamelToUIString();
            return type.ToString().CamelToUIString();
        }
    }
}
