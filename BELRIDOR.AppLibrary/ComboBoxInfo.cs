/*
 * Wraps one entry of a resource editor (a style, brush or table pattern with its key) for WPF
 * binding, exposing typed views of the resource, a generated preview and display text. Previews
 * read from the editor's preview dictionary, not from the resource itself, so edits show only
 * after that dictionary is renewed. LookupProperty tries the item's own properties through the
 * property bag, then single-segment paths on the style or brush, then defaults. SetProperty
 * follows the same order, and after a successful style or brush change it renews the preview
 * dictionary before raising change notifications.
 */
using System;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
    public class ResourceEditorItem : FrameworkPropertyHolder
    {
        #region Data and Properties
        // Editor references, specific to the WPF implementation of editor
        private object _mPreview { get; set; }

        // Reference to the owner editor
        public ResourceEditor Editor { get; set; }

        // -- Reflected UI and Binding Stuff --
        // Actual name of the resource
        public object Resource { get; set; }
        public object ResourceName { get; set; }

        // Order - affects how the list is sorted
        public int Order { get; set; }

        // proper reference to the Resource Name
        public string ProperResourceName 
        {
            // Returns null when the key is a Type or any other non-string object.
            get { if (ResourceName is string) return ResourceName as string; return null; }
        }

        // -- Appropriate Type Accessors --
        public TablePattern TablePattern
        {
            // Each typed accessor yields null when Resource is another kind, and GeneratePreview
            // relies on this to choose its branch.
            get { return Resource as TablePattern; }
        }

        public System.Windows.Style ResourceStyle
        {
            get { return Resource as System.Windows.Style; }
        }

        public System.Windows.ResourceDictionary PreviewDictionary
        {
            get { return Editor.PreviewDictionary; }
        }

        public System.Windows.Style PreviewStyle
        {
            // Looks up by ResourceName in the preview dictionary, so it reflects the state at the
            // last renewal rather than the live resource.
            get { return PreviewDictionary.LookupResource(ResourceName) as System.Windows.Style; }
        }

        public System.Windows.Media.Brush ResourceBrush
        {
            get { return Resource as System.Windows.Media.Brush; }
        }

        public System.Windows.Media.Brush PreviewBrush
        {
            // Unlike PreviewStyle this uses a cast, so a non-brush entry under the key throws
            // instead of yielding null.
            get { return (System.Windows.Media.Brush)PreviewDictionary.LookupResource(ResourceName); }
        }

        // Icon and presentation of this item
        public System.Windows.Media.ImageSource ImageSource
        {
            get { return ImageLoader.Default.Image_Company16x16; }
        }

        // Descriptive text about the item
        public object ImageText
        {
            get 
            {
                // Type keys are shown by the type's short name passed through CamelToUIString and
                // Bracket, while other keys are returned unchanged.
                if (ResourceName is Type)
                    return ((ResourceName as Type).Name).CamelToUIString().Bracket();
                return ResourceName;
            }
        }

        public object Preview
        {
            get
            {
                return GeneratePreview();
            }
        }

        public object TargetType
        {
            get 
            {
                if (ResourceStyle != null)
                    return ResourceStyle.TargetType.Name.CamelToUIString().Bracket();
                return null;
            }
        }

        public object ElementType
        {
            // Dereferences Resource, so a null resource throws here.
            get { return Resource.GetType().Name.CamelToUIString(); }
        }
        #endregion

        #region Lifecycle
        public ResourceEditorItem(ResourceEditor ed, object name, object el)
        {
            Editor = ed;
            ResourceName = name;
            Resource = el;
        }

        protected object GeneratePreview()
        {
            // Checks run in the order brush, style, table pattern. A brush preview is a label at
            // least 100 by 32 painted with the preview dictionary's brush.
            if (ResourceBrush != null)
                return new System.Windows.Controls.Label()
                {
                    MinWidth = 100,
                    MinHeight = 32,
                    Background = PreviewBrush
                };
            else
                if (PreviewStyle != null)
                    return PreviewStyle.GeneratePreview();
                else
                    if (TablePattern != null)
                        return TablePattern.GeneratePreview();
            return null;
        }

        public override object LookupProperty(SyncPath path, bool useDefault)
        {
            // The item's own properties are resolved first, and the resource is consulted only if
            // this yields null.
            object target = PropertyBag.LookupObjectSyncPath(this, path);

            // Lookup into the target itself
            if (target == null)
            {
                // Only single-segment paths reach the style or brush.
                if (ResourceStyle != null && path.Count == 1)
                {
                    target = ResourceStyle.LookupProperty(path[0]);

                    // Handle dynamic resource situation
                    string targetstring = target as string;
                    // A string beginning "{Dynamic" is the reference form that SetProperty writes.
                    // The key after the space is resolved in the resource file's dictionary, and a
                    // missing key returns null without falling back to defaults.
                    if (targetstring != null && targetstring.StartsWith("{Dynamic"))
                    {
                        string key = targetstring.Unwrap(1).ToEndFromSpace();
                        var resval = Editor.ResourceFile.ResourceDictionary.LookupResource(key);
                        if (resval != null)
                            return resval;
                        return null;
                    }

                    // Handle static brush from an existing dictionary
                    if (target != null)
                        return target;
                }

                // Reached when there is no style or the style gave null for this path.
                if (ResourceBrush != null && path.Count == 1)
                {
                    target = ResourceBrush.GetPropertyValue(path[0]);
                    if (target != null)
                        return target;
                }
            }

            // Lookup using default system
            if (target == null)
            {
                // Without useDefault an unresolved path simply returns null.
                if (useDefault)
                    return GetDefault(path);
            }
            return target;
        }

        public override bool SetProperty(SyncPath path, object value)
        {
            bool result = false;
            // The base implementation gets first chance, so the item's own properties take
            // precedence over the resource's.
            result = base.SetProperty(path, value);
            if (result)
                return result;

            if (ResourceStyle != null && path.Count == 1)
            {
                // Typeface values are written to the style as they are, even when they are Style
                // objects.
                if (path[0] == "Typeface")
                    result = ResourceStyle.SetProperty(path[0], value);
                else
                {
                    if (value is System.Windows.Style)
                    {
                        // A Style value is stored as a "{DynamicResource name}" string. If it has
                        // no name in the resource file's dictionary, null is written instead.
                        var name = Editor.ResourceFile.ResourceDictionary.LookupResourceName(value);
                        string target = null;
                        if(name != null)
                            target = "DynamicResource {0}".Fmt(name.ToString()).Curly();
                        result = ResourceStyle.SetProperty(path[0], target);
                    }
                    else
                        result = ResourceStyle.SetProperty(path[0], value);
                }

                if (result)
                {
                    // The dictionary is renewed before notifying, so bindings that re-read Preview
                    // see the new values.
                    Editor.RenewPreviewDictionary();
                    RaisePropertyChangedEvent("Preview");
                    RaisePropertyChangedEvent(path[0]);
                    return result;
                }
            }

            if (ResourceBrush != null && path.Count == 1)
            {
                result = ResourceBrush.ApplyPropertyValue(path[0], value);
                if (result)
                {
                    Editor.RenewPreviewDictionary();
                    RaisePropertyChangedEvent("Preview");
                    RaisePropertyChangedEvent(path[0]);
                    return result;
                }
            }
            // False when neither the base, the style nor the brush accepted the value.
            return result;
        }
        #endregion

    }
}
