/*
 * Reads and writes values on the backend objects by sync path, trying each object as an
 * IPropertyHolder, then through the element of an IXElementHolder, then by reflection over public
 * properties and fields. A read asks every backend and compares the answers. A write goes to every
 * backend, or into the bag's own dictionary when there is none. Each SetProperty runs between
 * BeginSet and EndSet, counts one change, and, while DisableBindings is zero, calls the actions
 * bound to that path with the value read back. OnBagWasSet fires only when the outermost set ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace BELRIDOR.FoundationLibrary
{
  /// <summary>
  /// The set of objects (the backend) that a property page or a dialog page edits, reached through
  /// sync paths ("XmlFile/StartDate"). With more than one backend object, a value that differs
  /// between them reads as MultiplePropertyValue.Default, and a set goes to all of them.
  /// A bag with no backend holds the values set on it.
  /// The controls loaded from the bag are bound to it and follow each change of their path.
  /// </summary>
  public class PropertyBag : IPropertyHolder
  {
    /// <summary>
    /// One registration made by AddBinding: the action is called with the path's current value
    /// whenever that path is reloaded.
    /// </summary>
    private class PropertyBinding
    {
      public SyncPath Path { get; set; }
      public object Element { get; set; }
      public Action<object> Action { get; set; }
    }

    /// <summary>
    /// Backends in the order given; the constructors drop nulls. Order matters to GetDefault, where
    /// the first non-null default wins.
    /// </summary>
    private List<object> _mBackend = new List<object>();
    /// <summary>
    /// Filled by SetProperty only while the bag has no backend; it is also the only source
    /// SetObject copies from.
    /// </summary>
    private Dictionary<SyncPath, object> _mValues = new Dictionary<SyncPath, object>();
    /// <summary>
    /// Holds at most one binding per element and path, because AddBinding replaces an earlier one.
    /// </summary>
    private List<PropertyBinding> _mBindings = new List<PropertyBinding>();

    #region Properties

    public IEnumerable<object> Backend
    {
      get { return _mBackend; }
    }

    /// <summary>
    /// Raised by every SetProperty call, even one that no backend accepted.
    /// </summary>
    public int BackendChangeCount { get; private set; }

    /// <summary>
    /// A counter: any nonzero value stops SetProperty from reloading bindings. ReloadBindings
    /// ignores it.
    /// </summary>
    public int DisableBindings { get; set; }

    /// <summary>
    /// Depth of nested BeginSet calls.
    /// </summary>
    public int InSet { get; private set; }

    /// <summary>
    /// Depth of nested BeginLoad calls; ReloadBindings holds it above zero while the bound actions
    /// run.
    /// </summary>
    public int InLoad { get; private set; }

    /// <summary>
    /// Only the bag's own values, so this is empty for a bag whose writes went to backends.
    /// </summary>
    public IEnumerable<SyncPath> Paths
    {
      get { return _mValues.Keys; }
    }

    public object this[SyncPath path]
    {
      get { return GetProperty(path); }
      set { SetProperty(path, value); }
    }

    public object this[string path]
    {
      get { return GetProperty(new SyncPath(path)); }
      set { SetProperty(new SyncPath(path), value); }
    }

    #endregion

    #region Construction

    public PropertyBag()
    {
    }

    public PropertyBag(object backend)
    {
      if (backend != null)
        _mBackend.Add(backend);
    }

    /// <summary>
    /// A null collection gives a bag with no backend, which then keeps its own values.
    /// </summary>
    public PropertyBag(IEnumerable backends)
    {
      if (backends == null)
        return;
      foreach (object b in backends)
      {
        if (b != null)
          _mBackend.Add(b);
      }
    }

    #endregion

    #region IPropertyHolder

    /// <summary>
    /// With no backend, returns the stored value, or null when the path was never set. Otherwise
    /// the first backend's value is returned unless a later one differs. For answers A, A, B it
    /// returns MultiplePropertyValue.Default as soon as B is seen. Values that SafeEquals or
    /// EqualStringValue match count as the same.
    /// </summary>
    public virtual object LookupProperty(SyncPath path, bool useDefault)
    {
      if (_mBackend.Count == 0)
      {
        object v;
        _mValues.TryGetValue(path, out v);
        return v;
      }

      object result = null;
      bool first = true;
      foreach (object b in _mBackend)
      {
        object v = LookupBackendProperty(b, path, useDefault);
        if (first)
        {
          result = v;
          first = false;
        }
        else if (!Value.SafeEquals(result, v) && !Value.EqualStringValue(result, v))
        {
          return MultiplePropertyValue.Default;
        }
      }
      return result;
    }

    /// <summary>
    /// Asks only the backends that are IPropertyHolder. A bag with no backend always returns null.
    /// </summary>
    public virtual object GetDefault(SyncPath path)
    {
      foreach (IPropertyHolder holder in _mBackend.OfType<IPropertyHolder>())
      {
        object v = holder.GetDefault(path);
        if (v != null)
          return v;
      }
      return null;
    }

    /// <summary>
    /// Returns true if the bag stored the value itself or at least one backend accepted it.
    /// Bindings are reloaded after all backends are written, so an action sees the combined value,
    /// which may be MultiplePropertyValue. The finally block keeps InSet balanced when a backend
    /// throws.
    /// </summary>
    public virtual bool SetProperty(SyncPath path, object value)
    {
      bool result = false;
      BeginSet();
      try
      {
        if (_mBackend.Count == 0)
        {
          _mValues[path] = value;
          result = true;
        }
        foreach (object b in _mBackend)
        {
          if (SetBackendProperty(b, path, value))
            result = true;
        }
        // Counted whether or not anything accepted the value.
        BackendChangeCount++;
        if (DisableBindings == 0)
          ReloadBinding(path);
      }
      finally
      {
        EndSet();
      }
      return result;
    }

    public void BeginSet()
    {
      InSet += 1;
    }

    /// <summary>
    /// Throws on an EndSet without a matching BeginSet. Nested sets notify only once, when the
    /// depth returns to zero.
    /// </summary>
    public void EndSet()
    {
      InSet -= 1;
      if (InSet < 0) throw new Exception();
      if (InSet == 0)
      {
        OnBagWasSet();
      }
    }

    public void BeginLoad()
    {
      InLoad += 1;
    }

    public void EndLoad()
    {
      InLoad -= 1;
      if (InLoad < 0) throw new Exception();
    }

    protected virtual void OnBagWasSet()
    {
    }

    #endregion

    #region Values

    public object GetProperty(SyncPath path)
    {
      return GetProperty(path, null);
    }

    /// <summary>
    /// Reads with defaults. Only null is replaced by defaultValue; a MultiplePropertyValue is
    /// returned as it is.
    /// </summary>
    public object GetProperty(SyncPath path, object defaultValue)
    {
      object v = LookupProperty(path, true);
      if (v == null)
        return defaultValue;
      return v;
    }

    /// <summary>
    /// Sets a value by its sync name ("XmlFile_Background" is the path XmlFile/Background).
    /// </summary>
    public void Write(object name, object value)
    {
      // Every underscore becomes a path separator.
      SetProperty(new SyncPath(Value.GetStringValue(name).Replace('_', '/')), value);
    }

    /// <summary>
    /// Sets the values held by this bag on the object (its properties named by the paths).
    /// </summary>
    public void SetObject(object target)
    {
      // The keys are copied to an array before the loop. A value the target does not accept is
      // skipped, because the result of SetBackendProperty is not checked.
      foreach (SyncPath p in _mValues.Keys.ToArray())
      {
        SetBackendProperty(target, p, _mValues[p]);
      }
    }

    #endregion

    #region Bindings

    /// <summary>
    /// Adding the same element and path again replaces the earlier action instead of adding a
    /// second one.
    /// </summary>
    public void AddBinding(SyncPath path, FrameworkElement el, Action<object> action)
    {
      _mBindings.RemoveAll(p => p.Element == el && p.Path.Equals(path));
      _mBindings.Add(new PropertyBinding { Path = path, Element = el, Action = action });
    }

    /// <summary>
    /// Pushes the current values of the named paths to their bound actions inside
    /// BeginLoad/EndLoad.
    /// </summary>
    public void ReloadBindings(params string[] paths)
    {
      BeginLoad();
      try
      {
        foreach (string p in paths)
        {
          ReloadBinding(new SyncPath(p));
        }
      }
      finally
      {
        EndLoad();
      }
    }

    /// <summary>
    /// The matching bindings are copied first, so actions may add bindings while this runs. The
    /// value is read only once, and not at all when no binding matches.
    /// </summary>
    private void ReloadBinding(SyncPath path)
    {
      PropertyBinding[] bindings = _mBindings.Where(p => p.Path.Equals(path)).ToArray();
      if (bindings.Length == 0)
        return;
      object v = GetProperty(path);
      foreach (PropertyBinding b in bindings)
      {
        b.Action(v);
      }
    }

    #endregion

    #region Backend access

    /// <summary>
    /// A null from one route moves on to the next, so a null held by a holder still falls through
    /// to reflection.
    /// </summary>
    private static object LookupBackendProperty(object backend, SyncPath path, bool useDefault)
    {
      object v = null;
      IPropertyHolder holder = backend as IPropertyHolder;
      if (holder != null)
        v = holder.LookupProperty(path, useDefault);
      if (v == null)
      {
        IXElementHolder xh = backend as IXElementHolder;
        if (xh != null && xh.Element != null)
          v = xh.Element.LookupProperty(path, useDefault);
      }
      if (v == null)
        v = LookupObjectSyncPath(backend, path);
      return v;
    }

    /// <summary>
    /// A holder's set is wrapped in its own BeginSet/EndSet. If it returns false, the XElement and
    /// then reflection are tried.
    /// </summary>
    private static bool SetBackendProperty(object backend, SyncPath path, object value)
    {
      IPropertyHolder holder = backend as IPropertyHolder;
      if (holder != null)
      {
        holder.BeginSet();
        try
        {
          if (holder.SetProperty(path, value))
            return true;
        }
        finally
        {
          holder.EndSet();
        }
      }
      IXElementHolder xh = backend as IXElementHolder;
      if (xh != null && xh.Element != null && xh.Element.SetProperty(path, value))
        return true;
      return SetObjectSyncPath(backend, path, value);
    }

    /// <summary>
    /// Follows the path through the public properties (or fields) of the object; null where a step is missing.
    /// </summary>
    public static object LookupObjectSyncPath(object target, SyncPath path)
    {
      // An empty path returns the target itself. For "XmlFile/StartDate" this reads target.XmlFile
      // and then its StartDate, and gives null if XmlFile is null.
      object current = target;
      foreach (string name in path)
      {
        if (current == null)
          return null;
        current = LookupMember(current, name);
      }
      return current;
    }

    /// <summary>
    /// Sets the property (or field) the path ends on, converting the value to its type.
    /// Returns false when the path does not lead to a writable member or the value does not fit it.
    /// </summary>
    public static bool SetObjectSyncPath(object target, SyncPath path, object value)
    {
      if (target == null || path.Count == 0)
        return false;
      // The owner is reached along every segment except the last, and the last segment names the
      // member to set.
      object owner = LookupObjectSyncPath(target, path.Subpath(0, path.Count - 1));
      if (owner == null)
        return false;

      string name = path[path.Count - 1];
      object v;
      PropertyInfo prop = FindProperty(owner.GetType(), name);
      if (prop != null)
      {
        // GetSetMethod() without arguments finds only a public setter, so a property whose setter
        // is not public is rejected.
        if (!prop.CanWrite || prop.GetSetMethod() == null)
          return false;
        if (!TryConvert(value, prop.PropertyType, out v))
          return false;
        prop.SetValue(owner, v, null);
        return true;
      }
      // A public instance field is tried only when no property has that name; readonly fields are
      // refused.
      FieldInfo field = owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
      if (field != null && !field.IsInitOnly)
      {
        if (!TryConvert(value, field.FieldType, out v))
          return false;
        field.SetValue(owner, v);
        return true;
      }
      return false;
    }

    private static object LookupMember(object target, string name)
    {
      PropertyInfo prop = FindProperty(target.GetType(), name);
      if (prop != null)
      {
        // A property with no public getter reads as null instead of throwing.
        if (prop.GetGetMethod() == null)
          return null;
        return prop.GetValue(target, null);
      }
      FieldInfo field = target.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
      if (field != null)
        return field.GetValue(target);
      return null;
    }

    /// <summary>
    /// Walks from the most derived type up, using DeclaredOnly, so a property redeclared with new
    /// resolves to the derived one without an ambiguous-match error. Indexers are skipped.
    /// </summary>
    private static PropertyInfo FindProperty(Type type, string name)
    {
      for (Type t = type; t != null; t = t.BaseType)
      {
        PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        if (p != null && p.GetIndexParameters().Length == 0)
          return p;
      }
      return null;
    }

    /// <summary>
    /// Null fits reference types and Nullable types only. A MultiplePropertyValue is never
    /// converted, so a mixed value is not written. Strings and enums are converted through
    /// Value.GetStringValue, with enum names matched case-insensitively, so "left" parses. Anything
    /// else goes through Value.SafeGetValue and is accepted only when the result is of the target
    /// type.
    /// </summary>
    private static bool TryConvert(object value, Type type, out object result)
    {
      result = value;
      if (value == null)
        return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
      if (type.IsInstanceOfType(value))
        return true;
      if (value is MultiplePropertyValue)
        return false;

      Type t = Nullable.GetUnderlyingType(type) ?? type;
      if (t == typeof(string))
      {
        result = Value.GetStringValue(value);
        return true;
      }
      if (t.IsEnum)
      {
        try
        {
          result = Enum.Parse(t, Value.GetStringValue(value), true);
          return true;
        }
        catch (ArgumentException)
        {
          return false;
        }
      }
      result = Value.SafeGetValue(t, value);
      return result != null && t.IsInstanceOfType(result);
    }

    #endregion
  }
}
