using BELRIDOR.AppLibrary;

namespace BELRIDOR.DocSetLibrary
{
    /// <summary>
    /// Collection of options for Auto Level of Table of Contents Exports
    /// </summary>
    public class TopicAutoHeadingLevelUIValueCollection : UIValueCollection
    {
        /// <summary>
        /// Public constructor.
        /// </summary>
        public TopicAutoHeadingLevelUIValueCollection()
            : this(false, false)
        {
        }
        /// <summary>
        /// Additional constructor.
        /// </summary>
        /// <param name="addAsIs"></param>
        /// <param name="addDefault"></param>
        public TopicAutoHeadingLevelUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // Values are heading levels 1 through 6, added in ascending order.
            this.Add(1, "Heading 1");
            this.Add(2, "Heading 2");
            this.Add(3, "Heading 3");
            this.Add(4, "Heading 4");
            this.Add(5, "Heading 5");
            this.Add(6, "Heading 6");
        }

        /// <summary>
        /// Shared instance built once at type initialization with both base flags false.
        /// </summary>
        public static TopicAutoHeadingLevelUIValueCollection Default = new TopicAutoHeadingLevelUIValueCollection();
    }
}
