/*
 * Extends DbCommand to run a scalar query and convert its result to int through Value.GetIntValue.
 */
using System.Data.Common;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods
    {
        public static int ExecuteScalarInt(this DbCommand self, int defValue)
        {
            return Value.GetIntValue(self.ExecuteScalar(), defValue);
        }
    }
}
