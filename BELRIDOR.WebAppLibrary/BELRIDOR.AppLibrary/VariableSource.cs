/*
 * Adapts any object with a public instance LookupVariable method to IVariableSource. The method is
 * found once by reflection in the constructor and invoked on every lookup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.RoadMap;
using BELRIDOR.CommandManagement;
using BELRIDOR.FoundationLibrary;

using System.Reflection;

namespace BELRIDOR.AppLibrary
{
    public class VariableSourceProxy : IVariableSource
    {
        object Source { get; set; }
        MethodInfo LookupMethod { get; set; }

        public VariableSourceProxy(object source)
        {
            Source = source;

            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance;
            // With several public LookupVariable overloads, GetMethod by name throws
            // AmbiguousMatchException.
            LookupMethod = source.GetType().GetMethod("LookupVariable", bindingFlags);
            if (LookupMethod == null)
            {
                throw new System.Exception(("{0} does not implement 'LookupVariable()".Fmt(source)));
            }
        }

        public object LookupVariable(string name)
        {
            // Exceptions thrown by the target arrive wrapped in TargetInvocationException.
            return LookupMethod.Invoke(Source, new object[] { name });
        }

    }
}
