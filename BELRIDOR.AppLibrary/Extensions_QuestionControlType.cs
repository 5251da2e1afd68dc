/*
 * Tells whether a question control type is one of the two matrix kinds, radio button or checkbox.
 */
namespace BELRIDOR.AppLibrary
{
    public static class Extensions_QuestionControlType
    {

        public static bool IsMatrixType(this QuestionControlType self)
        {
            return (self == QuestionControlType.MatrixRadioButton || self == QuestionControlType.MatrixCheckbox);
        }

    }
}
