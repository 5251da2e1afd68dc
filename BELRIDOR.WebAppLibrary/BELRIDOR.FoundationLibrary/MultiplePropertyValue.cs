namespace BELRIDOR.FoundationLibrary
{
    ///<summary>
    /// A class for representing multiple property values
    ///</summary>
    public sealed class MultiplePropertyValue
    {
        private MultiplePropertyValue()
        {
        }
        ///<summary>
        /// get the actual value of an element that can a container for multiple property values
        ///</summary>
        public static object GetValue(object o)
        {
            if (Value.EqualNoCaseStringValue(o, "(not set)"))
            {
                return null;
            }
            if (Value.EqualNoCaseStringValue(o, "(default)"))
            {
                return null;
            }
            if (Value.EqualNoCaseStringValue(o, "_notset_"))
            {
                return null;
            }
            if (Value.EqualNoCaseStringValue(o, "_default_"))
            {
                return null;
            }
            else if (IsAsIsValue(o))
            {
                return Default;
            }

            return o;
        }
        ///<summary>
        /// Return true if the element contains a "property is (as is)" value
        ///</summary>
        public static bool IsAsIsValue(object o)
        {
            if (o is MultiplePropertyValue)
            {
                return true;
            }
            else
            {
                return Value.EqualStringValue(o, Default);
            }
        }
        ///<summary>
        /// return a string representation of the value
        ///</summary>
        public override string ToString()
        {
            return "(as is)";
        }
        ///<summary>
        /// return a default value
        ///</summary>
        public static MultiplePropertyValue Default = new MultiplePropertyValue(); 
    }
}
