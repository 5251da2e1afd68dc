using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ServiceModel;
using System.Runtime.InteropServices;


namespace BELRIDOR.FoundationLibrary
{
    /// <summary>This file models generic text file</summary>
    [ComVisible(true),ClassInterface(ClassInterfaceType.AutoDual)]
    public class TextFile : BaseFile
    {
        /// <summary>
        /// This is the live list, so changes made through it are what SaveToString writes.
        /// </summary>
        public List<TextFileLine> Lines { get { return _mLines; } }
        List<TextFileLine> _mLines = new List<TextFileLine>();

        /// <summary>Default constructor</summary>
        public TextFile()
        {
        }

        // ******** Find/Replace ********
        protected override int CountOccurrences1(IFindTextSource ls)
        {
            int total = 0;
            foreach(TextFileLine tf in Lines)
            {
                total += ls.Count(tf.Source);
            }
            return total;
        }

        /// <summary>implement the load from an assembly resource, or file source</summary>
        protected override void Load1()
        {
            // Lines are appended to the existing list, so loading into an instance that already
            // holds lines keeps those lines.
            Stream file = FileSystem.Default.OpenFile(SourceUrl);
            // Get the Filestream and pass it to the StreamReader constructor.
            using(Stream strm = file)
            {
                // Pass in the FileStream as a constructor variable to StreamReader
                using(StreamReader mReader  = new StreamReader( strm ) ) 
                {
                    while (!mReader.EndOfStream)
                    {
                        string str = mReader.ReadLine();
                        // Skip lines that start with a null character
                        if(str.Length > 0 && str[0] == '\0')
                        {
                            // Only this file-source path drops lines that begin with a null
                            // character. The reader overload keeps every line.
                            continue;
                        }
                        _mLines.Add(new TextFileLine(str));
                    }
                }
            }
        }

        /// <summary>
        /// Load from an open stream
        /// </summary>
        protected override void Load1(Stream strm)
        {
            // The StreamReader is not disposed, so the caller's stream stays open and the caller
            // must close it.
            TextReader lr = new StreamReader(strm);
            Load1(lr);
        }

        /// <summary>
        /// Reads from a textreader
        /// </summary>
		protected override void Load1(TextReader lr) 
        {
            // read the data line by line
            while(lr.Peek() != -1)
            {
                // Peek returns -1 at end of input, so an empty reader adds no lines.
                string str = lr.ReadLine();
                _mLines.Add(new TextFileLine(str));
            }
        }

		/// <summary>Save to the source file location</summary>
		protected override void Save1(IUrl tmpurl)
		{
            // Convert to a string
            string str = SaveToString();
            FileSystem.Default.WriteUrl(str, tmpurl);
		}
		/// <summary>Convert to a string</summary>
        public string SaveToString()
		{
            StringBuilder sb = new StringBuilder(512);
            foreach(TextFileLine tf in Lines)
            {
                // AppendLine adds Environment.NewLine after every line, including the last. A
                // saved file therefore always ends with a line break and uses that newline,
                // whatever the original line endings were.
                sb.AppendLine(tf.Source);
            }
            return sb.ToString();
		}

    }
}
