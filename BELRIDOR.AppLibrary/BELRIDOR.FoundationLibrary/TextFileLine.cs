namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// A line of text in a text file.
    /// </summary>
    public class TextFileLine
    {
        string mSource;
        /// <summary>
        /// Gets or sets the source for the line.
        /// </summary>
        public string Source
    	{
    		get { return mSource; }
    		set { mSource = value; }
    	}
		/// <summary>
		/// Creates a new instance of a TextFileLine.
		/// </summary>
		public TextFileLine(string source)
		{
			// The source is stored as given, with no check, so null is accepted.
			mSource = source;
		}
		
		/// <summary>
		/// Returns the stored source unchanged, so a null source gives null here.
		/// </summary>
		public override string ToString()
		{
			return mSource;
		}
    }
}
