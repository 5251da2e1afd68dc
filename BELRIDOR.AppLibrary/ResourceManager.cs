using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.Windows.Resources;
using System.IO;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Gets application resources for IUrls with a pack URI style
    /// </summary>
    /// <remarks>
    /// This class isolates resources from other layers of code by working alongside
    /// IUrl, so that platforms can specify new Resourcing styles for any IUrl
    /// </remarks>
    public class ResourceManager : IResourceManager
    {
        /// <summary>
        /// Do a simple Stream exist test on an IUrl with a pack URI style
        /// </summary>
        /// <param name="url"></param>
        public bool DoesResourceStreamExist(IUrl url)
        {
            // Only an IOException counts as "does not exist"; any other exception from converting
            // or looking up the URI still reaches the caller.
            try
            {
                Application.GetResourceStream(url.ToSystemUri());
            }
            catch (IOException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get a stream resource from an IUrl with a pack URI style
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public Stream GetResourceStream(IUrl url)
        {
            Uri uri = url.ToSystemUri();
            StreamResourceInfo Info = Application.GetResourceStream(uri);
            // The returned stream is handed to the caller, who owns it and must dispose it.
            Stream s = Info.Stream;
            return s;
        }
    }
}
