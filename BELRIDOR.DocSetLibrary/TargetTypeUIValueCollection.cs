/*
 * Builds the list of target types that the UI offers, each with a display label, choosing them by
 * Branding.Name when an instance is constructed. The first brand branch adds its nine entries and
 * returns, so it alone lacks the XPS entry. Every other brand falls through to the shared blocks
 * below.
 */
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.DocSetLibrary
{
    public class TargetTypeUIValueCollection : UIValueCollection
    {
        public TargetTypeUIValueCollection()
            : this(false, false)
        { }

        /// <summary>
        /// Two brands share the survey pair, and two brands get the five help entries of the second
        /// block, one of which also gets the surveys and the ballot. A brand that matches no branch
        /// gets only Microsoft XPS from this constructor.
        /// </summary>
        public TargetTypeUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)            
        {
            if (Branding.Name == Brand.SyncEngine)
            {
                this.Add(TargetType.XamlHelpCompressed, "XAML Help");
                this.Add(TargetType.SilverlightDocSet, "Silverlight Doc Set");
                this.Add(TargetType.SilverlightDocSet4Mobile, "Silverlight Doc Set 4 Mobile");
                this.Add(TargetType.SilverlightHelpCompressed, "Silverlight Help");
                this.Add(TargetType.SilverlightHelp4Mobile, "Silverlight Help 4 Mobile");
                this.Add(TargetType.SilverlightSlideshow, "Silverlight Slideshow");
                this.Add(TargetType.SilverlightSurvey, "Silverlight Survey");
                this.Add(TargetType.SilverlightSurvey4Mobile, "Silverlight Survey 4 Mobile");
                this.Add(TargetType.XamlTooltips, "Tooltips");
                return;
            }
            else if (Branding.Name == Brand.VisualBallot)
            {
                this.Add(TargetType.SilverlightSurvey, "Survey");
                this.Add(TargetType.SilverlightSurvey4Mobile, "Survey 4 Mobile");
                this.Add(TargetType.SilverlightBallot, "Ballot");
            }
            else if (Branding.Name == Brand.BallotMaker)
            {
                this.Add(TargetType.SilverlightBallot, "Ballot");
            }
            else if (Branding.Name == Brand.SurveyMaker)
            {
                this.Add(TargetType.SilverlightQuiz, "Quiz");
            }
            else if (Branding.Name == Brand.VisencalSurvey)
            {
                this.Add(TargetType.SilverlightSurvey, "Survey");
                this.Add(TargetType.SilverlightSurvey4Mobile, "Survey 4 Mobile");
            }
            
            if (Branding.Name == Brand.VisualBallot || Branding.Name == Brand.Lineverlight)
            {                
                this.Add(TargetType.XamlHelpCompressed, "XAML Help");
                this.Add(TargetType.SilverlightHelpCompressed, "Silverlight Help");
                this.Add(TargetType.SilverlightHelp4Mobile, "Silverlight Help 4 Mobile");

                this.Add(TargetType.XamlHelp, "XAML Help (multi-file)");
                this.Add(TargetType.SilverlightHelp, "Silverlight Help (multi-file)");
            }

            this.Add(TargetType.XPS, "Microsoft XPS");

        }

        /// <summary>
        /// Built once when the type is initialized, with both flags false, so it reflects the brand
        /// in effect at that moment.
        /// </summary>
        public static TargetTypeUIValueCollection Default = new TargetTypeUIValueCollection();
    }
}
