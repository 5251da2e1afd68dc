/*
 * Lists the three variable conversion choices with their display labels. Default is a shared
 * instance built without the as-is or default entries.
 */
using BELRIDOR.AppLibrary;
using static BELRIDOR.FoundationLibrary.BaseCompiler;

namespace BELRIDOR.DocSetLibrary
{
	public class VariableConversionUIValueCollection : UIValueCollection
	{
		#region Default
		public static VariableConversionUIValueCollection Default = new VariableConversionUIValueCollection();
		#endregion

		#region public VariableConversionUIValueCollection()

		public VariableConversionUIValueCollection()
			: this(false, false)
		{
		}
		#endregion
		#region public VariableConversionUIValueCollection(bool addAsIs, bool addDefault)

		/// <summary>
		/// The base constructor receives addAsIs and addDefault before the three conversions are
		/// added.
		/// </summary>
		public VariableConversionUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			Add(VariableConversion.None, "No Conversion");
			Add(VariableConversion.CompileTimeToRuntime, "Compile-time to Runtime");
			Add(VariableConversion.RuntimeTimeToCompileTime, "Runtime to Compile-time");
		}
		#endregion
	}
}
