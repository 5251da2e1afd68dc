/*
 * Builds a fixed list of day counts (1, 2, 3, 4, 5, 14 and 30), each paired with a display label,
 * after the base collection receives both constructor flags unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
  public class DayCountUIValueCollection : UIValueCollection {
    public DayCountUIValueCollection(bool addAsIs, bool addDefault)
      : base(addAsIs, addDefault) {
      Add(1, "1 day");
      Add(2, "2 days");
      Add(3, "3 days");
      Add(4, "4 days");
      Add(5, "5 days");
      Add(14, "14 days");
      Add(30, "30 days");
    }
  }
}
