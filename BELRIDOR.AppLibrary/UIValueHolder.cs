/*
 * Wraps any value for the UI; ToString formats it through Value.GetStringValue, passing an empty
 * string.
 */
namespace BELRIDOR.AppLibrary
	{
	public class UIValueHolder : FrameworkPropertyHolder
		{
		public object Value { get; set; }

		public UIValueHolder(object value)
			{
			Value = value;
			}

		public override string ToString()
			{
			return FoundationLibrary.Value.GetStringValue(Value, "");
			}
		}
	}
