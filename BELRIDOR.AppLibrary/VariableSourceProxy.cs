/*
 * Lets any object with a public instance LookupVariable method act as an IVariableSource by
 * finding the method once through reflection and invoking it on each lookup.
 */
namespace BELRIDOR.AppLibrary {
    using BELRIDOR.FoundationLibrary;
    using System.Reflection;
    using System;
    ///////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>Proxies a variable source through its public LookupVariable method</summary>
    public class VariableSourceProxy : IVariableSource {
        private object Source { get; set; }
        private MethodInfo LookupMethod { get; set; }
        public VariableSourceProxy(object source) {
            Source = source;
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public;
            // GetMethod by name alone throws AmbiguousMatchException if several public
            // LookupVariable overloads exist.
            LookupMethod = source.GetType().GetMethod("LookupVariable", Flags);
            if (LookupMethod == null) {
                throw new Exception("{0} does not implement 'LookupVariable()".Fmt(source));
            } // if...
        } // constructor
        public object LookupVariable(string name) {
            // Exceptions thrown by the target method arrive wrapped in TargetInvocationException.
            return LookupMethod.Invoke(Source, new object[] {name});
        } // LookupVariable
    } // VariableSourceProxy
} // namespace
