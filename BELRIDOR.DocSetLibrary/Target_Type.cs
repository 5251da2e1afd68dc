/*
 * Sorts TargetType values into families through extension predicates and maps each help-like type
 * to a DocSetType. The families overlap. SilverlightHelp4Mobile, for example, counts as
 * compressed, mobile, Silverlight help and Silverlight all at once.
 */
using System;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.DocSetLibrary
{
    public static class Extensions_TargetType
    {
        public static bool IsSilverlightCompressed(this TargetType self)
        {
            // Every Silverlight type except SilverlightHelp, the multi-file form, is counted as
            // compressed.
            return (self == TargetType.SilverlightBallot ||
                    self == TargetType.SilverlightQuiz ||
                    self == TargetType.SilverlightSurvey ||
                    self == TargetType.SilverlightSurvey4Mobile ||
                    self == TargetType.SilverlightHelpCompressed || 
                    self == TargetType.SilverlightSlideshow || 
                    self == TargetType.SilverlightHelp4Mobile ||
                    self == TargetType.SilverlightDocSet ||
                    self == TargetType.SilverlightDocSet4Mobile);
        }

        public static bool IsSurvey(this TargetType self)
        {
            return (self == TargetType.SilverlightSurvey ||
                    self == TargetType.SilverlightSurvey4Mobile);
        }

        public static bool IsMobile(this TargetType self)
        {
            return (self == TargetType.SilverlightSurvey4Mobile ||
                    self == TargetType.SilverlightDocSet4Mobile ||
                    self == TargetType.SilverlightHelp4Mobile);
        }

        public static bool IsSilverlightHelp(this TargetType self)
        {
            return (self == TargetType.SilverlightHelp ||
                    self == TargetType.SilverlightHelpCompressed ||
                    self == TargetType.SilverlightHelp4Mobile);
        }

        /// <summary>
        /// Adds the multi-file SilverlightHelp to the compressed set, so the XAML help, CHM,
        /// WebHelp, XPS and tooltip targets return false.
        /// </summary>
        public static bool IsSilverlight(this TargetType self)
        {
            return (self == TargetType.SilverlightHelp || 
                    self.IsSilverlightCompressed());
        }

        /// <summary>
        /// True for the two survey types, the ballot and the quiz.
        /// </summary>
        public static bool IsSubmissonServerCandidate(this TargetType self)
        {
            return (self.IsSurvey() || 
                    self == TargetType.SilverlightBallot ||
                    self == TargetType.SilverlightQuiz);
        }
        

        /// <summary>
        /// Doc set, slideshow, survey and mobile help types keep their own DocSetType, and ballot
        /// and quiz map to survey variants. The XAML, Silverlight, CHM and WebHelp help types all
        /// map to XamlHelp, so SilverlightHelpCompressed gives XamlHelp. Any other value, such as
        /// XPS or XamlTooltips, reaches the throw.
        /// </summary>
        public static DocSetType GetDocSetType(this TargetType self)
        {
            switch (self)
            {
                case TargetType.SilverlightDocSet:
                    return DocSetType.SilverlightDocSet;
                case TargetType.SilverlightDocSet4Mobile:
                    return DocSetType.SilverlightDocSet4Mobile;
                case TargetType.SilverlightHelp4Mobile:
                    return DocSetType.SilverlightHelp4Mobile;
                case TargetType.SilverlightSlideshow:
                    return DocSetType.SilverlightSlideshow;
                case TargetType.SilverlightSurvey4Mobile:
                    return DocSetType.SilverlightSurvey4Mobile;
                case TargetType.SilverlightSurvey:
                    return DocSetType.SilverlightSurvey;
                case TargetType.SilverlightBallot:
                    return DocSetType.SilverlightSurveyBallot;
                case TargetType.SilverlightQuiz:
                    return DocSetType.SilverlightSurveyQuiz;
                case TargetType.XamlHelp:
                case TargetType.XamlHelpCompressed:
                case TargetType.SilverlightHelp:
                case TargetType.SilverlightHelpCompressed:
                case TargetType.CHM:
                case TargetType.WebHelp:
                    return DocSetType.XamlHelp;
            }

            throw new NotSupportedException();
        }
    }
}
