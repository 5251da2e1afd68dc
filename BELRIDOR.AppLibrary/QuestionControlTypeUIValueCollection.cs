/*
 * Lists the seven QuestionControlType values with their display labels for UI selection. Default
 * is one shared instance built with both flags false. ToUIString builds a new collection with both
 * flags true on every call and converts through it.
 */
using System.Collections.Generic;

namespace BELRIDOR.AppLibrary
{
    public class QuestionControlTypeUIValueCollection : UIValueCollection
    {
        /// <summary>
        /// A public static field, so any code can replace or change the shared instance.
        /// </summary>
        public static QuestionControlTypeUIValueCollection Default = new QuestionControlTypeUIValueCollection();

        public QuestionControlTypeUIValueCollection() : this(false, false)
        {
        }

        public QuestionControlTypeUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            Add(QuestionControlType.RadioButton, "Select One - Radio button");
            Add(QuestionControlType.ComboBox, "Select One - Combo Box");
            Add(QuestionControlType.Checkbox, "Select Many - Check box");
            Add(QuestionControlType.ListBox, "Select Many - List box");
            Add(QuestionControlType.TextBox, "Text input");
            Add(QuestionControlType.MatrixRadioButton, "Matrix - Select One");
            Add(QuestionControlType.MatrixCheckbox, "Matrix - Select Many");
        }

        /// <summary>
        /// A fresh instance is built on each call, so the result depends on the true/true base
        /// flags and not on the state of Default.
        /// </summary>
        public static string ToUIString(object x)
        {
            return new QuestionControlTypeUIValueCollection(true, true).ToUI(x);
        }

    }
}
