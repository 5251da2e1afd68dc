/*
 * Tri-state checks on a nullable bool: IsCancel is true only for null, while IsTrue and IsFalse
 * need a value and then test it.
 */
namespace BELRIDOR.FoundationLibrary
{
	public static class ExtensionMethods_bool
	{
		public static bool IsCancel(this bool? flag){
			return flag.HasValue == false;
		}

		public static bool IsTrue(this bool? flag){
			return flag.HasValue && flag.Value;
		}

		public static bool IsFalse(this bool? flag)
		{
			return flag.HasValue && flag.Value == false;
		}
	}
}
