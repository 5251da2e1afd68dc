/*
 * Wraps one traffic medium for selection lists. It is either read from a DataRow with Name,
 * Percent and Visits columns or made from a bare name, with -1 for both counts.
 */
using BELRIDOR.FoundationLibrary;
using System.Data;
using BELRIDOR.AppLibrary;


namespace BELRIDOR.WebAnalyticsLibrary
{
    public class UIMedium : FrameworkPropertyHolder
    {
        /// <summary>Ticked in the selection tables of the TELDEDOR user interface (their IsSelected column).</summary>
        public bool IsSelected { get { return _mIsSelected; } set { _mIsSelected = value; RaisePropertyChangedEvent("IsSelected"); } }
        bool _mIsSelected;

        public string Name { get; set; }
        /// <summary>
        /// Builds a new MediumUIValueCollection on every read and asks it for Name's label, passing
        /// Name again as the second argument.
        /// </summary>
        public string UIName { get { return new MediumUIValueCollection().ToUI(Name, Name); } }
        public int Percent { get; set; }
        public int Visits { get; set; }

        public UIMedium(DataRow row)
        {
            Name = row.Field<string>("Name");
            // Field<int> throws if Percent or Visits holds DBNull, because int cannot take a null
            // value.
            Percent = row.Field<int>("Percent");
            Visits = row.Field<int>("Visits");
        }

        public UIMedium(string m)
        {
            Name = m;
            Percent = -1;
            Visits = -1;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
