using System.Windows;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_FrameworkContentElement
    {
        /// <summary>
        /// The resource name of the element's style: the key it refers to (see SetStyleReference),
        /// or the name its style has in the document or the application resources; null if none
        /// </summary>
        public static object GetStyleReference(this FrameworkContentElement self)
        {
            // A resource reference set by SetStyleReference is stored locally as an expression,
            // and only that expression still holds the key; Style gives just the resolved style.
            object local = self.ReadLocalValue(FrameworkContentElement.StyleProperty);
            if (local is Expression)
            {
                // If the key can't be read, fall through and look the resolved style up by value
                // instead.
                object key = local.TryGetNonPublicProperty("ResourceKey");
                if (key != null)
                    return key;
            }
            if (self.Style == null)
                return null;
            // A FlowDocument searches from itself; any other element searches from the nearest
            // enclosing document.
            FlowDocument flow = self as FlowDocument ?? self.FindLogicalAncestor<FlowDocument>();
            if (flow != null)
                return flow.LookupResourceName(self.Style);
            return CustomApplication.CurrentResources.LookupResourceName(self.Style);
        }

        /// <summary>
        /// The name the style has in the element's, its document's or the application's resources
        /// </summary>
        public static object LookupResourceName(this FrameworkContentElement self, object style)
        {
            // First match wins, so the element's own resources shadow the document's, which shadow
            // the application's.
            object o = self.Resources.LookupResourceName(style);
            if (o != null)
                return o;
            FlowDocument flow = self.FindLogicalAncestor<FlowDocument>();
            if (flow != null)
                return flow.LookupResourceName(style);
            return CustomApplication.CurrentResources.LookupResourceName(style);
        }

        /// <summary>
        /// Sets a resource reference for the element style (a style without a name is set as it is)
        /// </summary>
        public static void SetStyleReference(this FrameworkContentElement self, object name)
        {
            object o = name;
            if (name is Style)
            {
                // A style that has a name is referenced by that name, so a later replacement of
                // that resource reaches the element.
                o = self.LookupResourceName(name);
                if (o == null)
                {
                    self.SetValue(FrameworkContentElement.StyleProperty, name);
                    return;
                }
            }
            if (o == null)
            {
                // Setting UnsetValue clears the local style, so nothing local remains.
                self.SetValue(FrameworkContentElement.StyleProperty, DependencyProperty.UnsetValue);
                return;
            }
            self.SetResourceReference(FrameworkContentElement.StyleProperty, o);
        }

        /// <summary>
        /// Tells the rich text editor (the event bubbles up to it) that a property value was applied to the element
        /// </summary>
        public static ValueAppliedRoutedEventArgs RaiseValueAppliedEvent(this FrameworkContentElement self, DependencyProperty dp)
        {
            var args = new ValueAppliedRoutedEventArgs(RichTextEditor.ValueAppliedEvent, self, dp);
            self.RaiseEvent(args);
            return args;
        }
    }
}
