/*
 * Declares an empty page class whose constructor does no work.
 */
namespace BELRIDOR.DocSetLibrary
{
    public class UploadDialogPage
    {
        public UploadDialogPage()
        {
        }
    }
}
