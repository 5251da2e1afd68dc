/*
 * Builds WPF page-transition animations and holds their settings. Settings come from constructor
 * defaults (Push, LeftToRight, 500 ms), from XML through Parse, or from attached
 * TransitionProperties through TryCreate; ToElement writes them back in the attribute form Parse
 * reads. PrepareTransition stops any earlier run, places the previous and next content on a canvas
 * inside a TransitionPage, builds a Storyboard for the chosen transition and navigates the host to
 * that page. BeginTransition must follow to start the storyboard. When the storyboard completes
 * while Running is set and it is still the host's current transition, the host navigates on to the
 * real next content.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class AnimationFactory : FrameworkPropertyHolder
    {
        public Storyboard Storyboard { get; set; }
        public TransitionPage TransitionPage { get; private set; }
        public FrameworkElement TransitionTarget { get; private set; }

        public Duration Duration { get; set; }
        public Transition Transition { get; set; }
        public Direction Direction { get; set; }

        public bool Fade { get; set; }
        public Duration? FadeDuration { get; set; }

        public bool Running { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// These object-typed wrappers let callers set values without knowing their types:
        /// Direction and Type ignore values of other types, while Duration accepts a Duration or a
        /// string parsed through DurationSource.
        /// </summary>
        public object TransitionFade { get { return this.Fade; } set { this.Fade = Value.GetBoolValue(value); } }
        public object TransitionDirection { get { return this.Direction; } set { if (value is Direction) { this.Direction = (Direction)value; } } }
        public object TransitionDuration { get { return this.DurationSource; } set { if (value is Duration) { this.Duration = (Duration)value; } else if (value is string) { this.DurationSource = value as string; } } }
        public object TransitionType { get { return this.Transition; } set { if (value is Transition) { this.Transition = (Transition)value; } } }

        public string DurationSource
        {
            get
            {
                // Durations under a minute are given as a seconds number, so 500 ms becomes 0.5,
                // which ParseDuration reads back as seconds. Longer ones use Duration.ToString,
                // whose colons send them through DurationConverter instead.
                return (Duration.TimeSpan.TotalSeconds < 60) ? Value.GetStringValue(Duration.TimeSpan.TotalMilliseconds / 1000) : Duration.ToString();
            }
            set
            {
                // A string that does not parse leaves Duration unchanged.
                var dur = ParseDuration(value);
                if (dur.HasValue)
                {
                    Duration = dur.Value;
                }
            }
        }
        public AnimationFactory()
        {
            Direction = Direction.LeftToRight;
            Transition = Transition.Push;

            // The default is 500 ms, which a bare Parse of an element with no duration keeps.
            Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500));
        }

        public AnimationFactory(System.Xml.Linq.XDocument doc)
            : this()
        {
            Parse(doc.Root);
        }
        public AnimationFactory(System.Xml.Linq.XElement el)
            : this()
        {
            Parse(el);
        }


        public static AnimationFactory TryCreate(object x)
        {
            if (x is XElement)
            {
                AnimationFactory fact = new AnimationFactory();
                fact.Parse(x as XElement);
                return fact;
            }

            // Non-XML input is searched for a dependency object holding attached
            // TransitionProperties. A factory is returned only when a transition type is set
            // there; otherwise the result is null.
            DependencyObject dobj = (x as DependencyObject).LookupLogicalDecendentOrSelf<DependencyObject>();

            if (dobj != null)
            {
                Transition? transtype = TransitionProperties.GetTransitionType(dobj);

                if (transtype.HasValue)
                {
                    AnimationFactory fact = new AnimationFactory();
                    fact.Transition = TransitionProperties.GetTransitionType(dobj).Value;
                    // Duration and direction stay at their defaults when the attached values are
                    // absent or the duration string does not parse.
                    Duration? dur = ParseDuration(TransitionProperties.GetTransitionDuration(dobj));

                    if (dur.HasValue)
                        fact.Duration = dur.Value;

                    Direction? dir = TransitionProperties.GetTransitionDirection(dobj);

                    if (dir.HasValue)
                        fact.Direction = dir.Value;

                    return fact;
                }
            }

            return null;
        }

        public XElement ToElement(string tag)
        {
            XElement el = new XElement(tag);

            el.SetAttributeValue("Direction", this.Direction);
            // Duration.ToString yields a form such as 00:00:00.5000000, whose colons make
            // ParseDuration use DurationConverter when the element is read back.
            el.SetAttributeValue("Duration", this.Duration.ToString());
            el.SetAttributeValue("Fade", this.Fade);

            if (this.FadeDuration.HasValue)
                el.SetAttributeValue("FadeDuration", this.FadeDuration.ToString());

            // XElement.SetAttributeValue removes the attribute when the value is null, so an
            // unnamed factory writes no Name attribute.
            el.SetAttributeValue("Name", this.Name);
            el.SetAttributeValue("Type", this.Transition);

            return el;
        }


        public static Duration? ParseDuration(string dsrc)
        {
            // Null input yields null, so callers keep their current duration.
            if (dsrc.IsNull())
                return null;

            if (dsrc.Contains(":"))
            {
                DurationConverter dc = new DurationConverter();

                try
                {
                    // Strings with colons are TimeSpan-style and go through WPF's
                    // DurationConverter; a malformed one returns null instead of throwing.
                    return (Duration)dc.ConvertFromString(dsrc);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                // Strings without colons are seconds; 2.5 becomes 2500 milliseconds.
                double seconds = Value.GetDoubleValue(dsrc, 1);
                double milliseconds = seconds * 1000;

                return new Duration(TimeSpan.FromMilliseconds(milliseconds));
            }

        }
        public void Parse(XElement el)
        {
            // For a Page, settings come from its FlowDocument descendant. A page without one gets
            // Transition.Inherit and keeps every other setting.
            if (el.Name.LocalName == "Page")
            {
                el = el.XDescendant("FlowDocument");

                if (el == null)
                {
                    Transition = Transition.Inherit;
                    return;
                }
            }

            if (el.Name.LocalName == "FlowDocument")
            {
                // FlowDocument settings are read as extended properties named Transition*, while
                // Target elements use plain attributes with the same names.
                var durel = ParseDuration(el.GetExtendedProperty("TransitionDuration"));
                if (durel.HasValue)
                    Duration = durel.Value;

                var durf = ParseDuration(el.GetExtendedProperty("TransitionFadeDuration"));
                if (durf.HasValue)
                    FadeDuration = durf.Value;

                var type = el.GetExtendedPropertyNullableEnum<Transition>("TransitionType");
                if (type.HasValue)
                    Transition = type.Value;
                else
                    Transition = Transition.Inherit;

                var dir = el.GetExtendedPropertyNullableEnum<Direction>("TransitionDirection");
                if (dir.HasValue)
                    Direction = dir.Value;

                // Fade is always overwritten, so an absent fade setting turns fading off.
                Fade = el.GetExtendedPropertyBool("TransitionFade");
                return;
            }

            if (el.Name.LocalName == "Target")
            {
                var dur = ParseDuration(el.GetString("TransitionDuration"));
                if (dur.HasValue)
                    Duration = dur.Value;

                var dur2 = ParseDuration(el.GetString("TransitionFadeDuration"));
                if (dur2.HasValue)
                    FadeDuration = dur2.Value;

                var type = el.GetNullableEnum<Transition>("TransitionType");
                if (type.HasValue)
                    Transition = type.Value;
                else
                    Transition = Transition.Inherit;

                var dir = el.GetNullableEnum<Direction>("TransitionDirection");
                if (dir.HasValue)
                    Direction = dir.Value;

                Fade = el.GetBool("TransitionFade", false);
                return;
            }

            // Any other element uses the short attribute names that ToElement writes, so the two
            // round-trip.
            var durat = ParseDuration(el.GetString("Duration"));
            if (durat.HasValue)
                Duration = durat.Value;

            var durf2 = ParseDuration(el.GetString("FadeDuration"));
            if (durf2.HasValue)
                FadeDuration = durf2.Value;

            if (el.GetString("Type") != null)
                Transition = el.GetEnum<Transition>("Type");
            else
                Transition = Transition.Inherit;

            if (el.GetString("Direction") != null)
                Direction = el.GetEnum<Direction>("Direction");

            Fade = el.GetBool("Fade", false);
            Name = el.GetString("Name");

        }


        public void PrepareTransition(ITransitionHost frame, object prev, object next)
        {
            // A transition still marked Running is stopped before a new one is built, so its
            // Completed handler does nothing.
            if (Running)
            {
                Stop();
            }

            if (Storyboard != null)
                Storyboard.Stop();

            Storyboard = null;

            FrameworkElement prevEl = prev as FrameworkElement;
            FrameworkElement nextEl = next as FrameworkElement;

            double height = 0, width = 0;

            // Height comes from the previous content and width from the next. Each falls back to
            // the host's size when it is 0, for example when that content is missing or not yet
            // laid out.
            if (prevEl != null)
                height = prevEl.ActualHeight;

            if (nextEl != null)
                width = nextEl.ActualWidth;


            if (width == 0)
                width = frame.ActualWidth;


            if (height == 0)
                height = frame.ActualHeight;


            Canvas can = new Canvas();
            can.Width = width;
            can.Height = height;


            // The canvas gets its own NameScope so that RegisterName works on it and the
            // storyboard can resolve both GUID-based target names. The GUIDs keep names from
            // repeated calls distinct.
            NameScope.SetNameScope(can, new NameScope());

            PageSimulator s1 = new PageSimulator(prev);
            s1.Height = height;
            s1.Width = width;

            PageSimulator s2 = new PageSimulator(next);
            s2.Height = height;
            s2.Width = width;

            string ReferenceName = "Slide_" + Guid.NewGuid().ToString("N");

            can.RegisterName(ReferenceName, s2);

            can.Children.Add(s1);
            // s2, the next content, is added last, so it draws above s1 where the two overlap.
            can.Children.Add(s2);

            switch (this.Transition)
            {
                // Push lays both slides on a canvas doubled in both dimensions and moves the whole
                // canvas. For LeftToRight with width 800, next sits at 0 and previous at 800.
                // Translating X from -800 to 0 first shows the previous slide at the origin and
                // ends showing the next.
                case Transition.Push:
                    switch (Direction)
                    {
                        case Direction.LeftToRight:
                            can.Width = width * 2;
                            can.Height = height * 2;
                            Canvas.SetLeft(s2, 0);
                            Canvas.SetLeft(s1, s1.Width);
                            break;
                        case Direction.RightToLeft:
                            can.Width = width * 2;
                            can.Height = height * 2;
                            Canvas.SetLeft(s1, 0);
                            Canvas.SetLeft(s2, s2.Width);
                            break;
                        case Direction.TopToBottom:
                            can.Width = width * 2;
                            can.Height = height * 2;
                            Canvas.SetTop(s2, 0);
                            Canvas.SetTop(s1, s1.Height);
                            break;
                        case Direction.BottomToTop:
                            can.Width = width * 2;
                            can.Height = height * 2;
                            Canvas.SetTop(s1, 0);
                            Canvas.SetTop(s2, s2.Height);
                            break;
                    }
                    break;
                case Transition.Slide:
                // Slide and Fade stack both slides at the origin on a canvas of the original size
                // and animate only s2 over s1.
                case Transition.Fade:
                    switch (Direction)
                    {
                        case Direction.LeftToRight:
                        case Direction.RightToLeft:
                        case Direction.TopToBottom:
                        case Direction.BottomToTop:
                            can.Width = width;
                            can.Height = height;
                            break;
                    }
                    break;
            }

            TransitionPage p = new TransitionPage();
            p.Height = can.Height;
            p.Width = can.Width;

            // The transition page takes its title from the next content, either the Page title or
            // the element's Title extended property.
            if (next is Page)
                p.Title = (next as Page).Title;
            else if (next is FrameworkContentElement)
                p.Title = (next as FrameworkContentElement).GetExtendedProperty("Title");

            p.Content = can;
            p.NextSlide = s2;
            p.PreviousSlide = s1;
            // Clipping keeps slides moved outside the page's bounds from drawing beyond it.
            p.ClipToBounds = true;
            this.TransitionPage = p;

            TransformGroup tg = new TransformGroup();
            TranslateTransform xfmTranslate = new TranslateTransform();

            string TransitionName = "TT_" + Guid.NewGuid().ToString("N");

            tg.Children.Add(xfmTranslate);
            can.RegisterName(TransitionName, xfmTranslate);

            Storyboard = new Storyboard();

            DoubleAnimation anim = new DoubleAnimation();
            
            anim.Duration = Duration;

            // A transition other than Push, Slide or Fade, such as Inherit, adds no animation
            // here, which leaves TransitionTarget at its previous value.
            switch (this.Transition)
            {
                case Transition.Push:
                    can.RenderTransform = tg;
                    TransitionTarget = can;
                    Storyboard.Children.Add(anim);
                    Storyboard.SetTargetName(anim, TransitionName);

                    switch (Direction)
                    {
                        case Direction.LeftToRight:
                            anim.From = -frame.ActualWidth;
                            anim.To = 0;
                            Storyboard.SetTargetProperty(anim, new PropertyPath(TranslateTransform.XProperty));
                            break;
                        case Direction.RightToLeft:
                            // RightToLeft moves the canvas left by one host width, bringing next,
                            // placed at the right, into view.
                            anim.From = 0;
                            anim.To = -frame.ActualWidth;
                            Storyboard.SetTargetProperty(anim, new PropertyPath(TranslateTransform.XProperty));
                            break;
                        case Direction.TopToBottom:
                            anim.From = -frame.ActualHeight;
                            anim.To = 0;
                            Storyboard.SetTargetProperty(anim, new PropertyPath(TranslateTransform.YProperty));
                            break;
                        case Direction.BottomToTop:
                            anim.From = 0;
                            anim.To = -frame.ActualHeight;
                            Storyboard.SetTargetProperty(anim, new PropertyPath(TranslateTransform.YProperty));
                            break;
                    }

                    break;
                case Transition.Slide:
                    s2.RenderTransform = tg;
                    TransitionTarget = s2;

                    Storyboard.SetTargetName(anim, TransitionName);
                    Storyboard.Children.Add(anim);

                    switch (Direction)
                    {
                        case Direction.LeftToRight:
                            anim.From = -frame.ActualWidth;
                            anim.To = 0;
                            Storyboard.SetTargetProperty(anim, new PropertyPath(TranslateTransform.XProperty));
                            break;
                        case Direction.RightToLeft:
                            // Slide starts the next slide one host width or height outside the
                            // view on the side it enters from and ends it at offset 0.
                            anim.From = frame.ActualWidth;
                            anim.To = 0;
                            Storyboard.SetTargetProperty(anim, new PropertyPath(TranslateTransform.XProperty));
                            break;
                        case Direction.TopToBottom:
                            anim.From = -frame.ActualHeight;
                            anim.To = 0;
                            Storyboard.SetTargetProperty(anim, new PropertyPath(TranslateTransform.YProperty));
                            break;
                        case Direction.BottomToTop:
                            anim.From = frame.ActualHeight;
                            anim.To = 0;
                            Storyboard.SetTargetProperty(anim, new PropertyPath(TranslateTransform.YProperty));
                            break;
                    }
                    break;
                case Transition.Fade:
                    s2.RenderTransform = tg;
                    TransitionTarget = s2;

                    Storyboard.SetTargetName(anim, ReferenceName);
                    // Fade both names s2 and sets it directly as the target, then animates its
                    // opacity from fully clear to opaque.
                    Storyboard.SetTarget(anim, s2);
                    Storyboard.Children.Add(anim);
                    anim.From = 0;
                    anim.To = 1;
                    Storyboard.SetTargetProperty(anim, new PropertyPath(UIElement.OpacityProperty));
                    break;

            }

            // The extra fade is added only for Push and Slide, since Fade already animates
            // opacity. It runs beside the movement for FadeDuration when set, or for the main
            // Duration.
            if (this.Transition != Transition.Fade && Fade)
            {
                DoubleAnimation anim2 = new DoubleAnimation();

                if (FadeDuration.HasValue)
                {
                    anim2.Duration = FadeDuration.Value;
                }
                else
                {
                    anim2.Duration = Duration;
                }

                anim2.From = 0;
                anim2.To = 1;
                Storyboard.SetTargetName(anim2, ReferenceName);

                Storyboard.Children.Add(anim2);
                Storyboard.SetTargetProperty(anim2, new PropertyPath(UIElement.OpacityProperty));
            }

            // Captures this exact Storyboard instance, because a later PrepareTransition replaces
            // the Storyboard property.
            var used = this.Storyboard;

            Storyboard.Completed += (a, b) =>
            {
                // A stopped transition or one superseded on the host must not navigate. Otherwise
                // an old storyboard finishing late would replace newer content.
                if (!Running)
                    return;

                if (used != frame.UsedTransition.Storyboard)
                {
                    return;
                }

                frame.Navigate(next);
            };


            // Shows the transition page right away, before BeginTransition starts the animation.
            // When the storyboard completes, the handler above navigates on to next.
            frame.Navigate(this.TransitionPage);

        }

        public void BeginTransition()
        {
            Running = true;
            // Requires PrepareTransition first, since Storyboard and TransitionTarget are set only
            // there.
            Storyboard.Begin(TransitionTarget);
        }
        public void Stop()
        {
            // Running is cleared, so a completion that still arrives is ignored by the handler.
            Running = false;
            if (Storyboard != null)
                Storyboard.Stop();
        }
    }
}
