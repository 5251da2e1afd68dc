/*
 * Describes one survey question (its text, name, answer options, matrix row questions, control
 * type and whether an answer is required) and offers read-only strings for showing it in a list.
 */
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
    public class QuestionItem : FrameworkPropertyHolder
    {
        /// <summary>
        /// Main question
        /// </summary>
        public string Question { get; set; }

        /// <summary>
        /// if its not a matrix, the options need to be flagged too.
        /// </summary>
        public StringList Options { get; set; }

        public StringList MatrixQuestions { get; set; }

        public string Name { get; set; }

        public QuestionControlType OptionType { get; set; }

        public bool Mandatory { get; set; }

        public QuestionItem()
        {
        }

        public string UIType { get { return QuestionControlTypeUIValueCollection.ToUIString(OptionType); } }

        /// <summary>
        /// The list properties join their items with a comma and a space, so options Yes and No
        /// show as "Yes, No".
        /// </summary>
        public string UIMatrixQuestions { get { return MatrixQuestions.ToString(", "); } }

        public string UIOptions { get { return Options.ToString(", "); } }

        public string UIMandatory { get { if (Mandatory) return "Mandatory"; return ""; } }
    }
}
