/*
 * Keeps its own editable copy of a brush and exposes the brush's kind and colors as properties
 * that raise change notifications through the base class's RaisePropertyChangedEvent. BrushType is
 * worked out from the runtime type of Brush. Setting BrushType swaps Brush for a new solid, linear
 * or radial brush built from the current start and end colors. StartColor and EndColor read and
 * write the first and last gradient stops, or the single color of a solid brush. Red, Green and
 * Blue each edit one channel of StartColor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// For creating and managing brushes
    /// </summary>
    public class BrushFactory : FrameworkPropertyHolder
    {
        /// <summary>
        /// SetBrushType replaces this object outright, so a reference taken before a type change
        /// will not see later color edits.
        /// </summary>
        public Brush Brush { get; private set; }
        public BrushType BrushType
        {
            get
            {
                // The checks run solid, then linear, then radial. Any other brush, such as an
                // image brush, reports None.
                if (Brush is SolidColorBrush)
                    return BrushType.Solid;
                else if (Brush is LinearGradientBrush)
                    return BrushType.Linear;
                else if (Brush is RadialGradientBrush)
                    return BrushType.Radial;
                else
                    return BrushType.None;
            }
            set
            {
                // This notification is raised even when SetBrushType returns early because the
                // type is unchanged. No StartColor or EndColor notification is raised here.
                SetBrushType(value);
                RaisePropertyChangedEvent("BrushType");
            }
        }
        public SolidColorBrush SolidBrush { get { return Brush as SolidColorBrush; } }
        public GradientBrush GradientBrush { get { return Brush as GradientBrush; } }

        public Color StartColor
        {
            get
            {
                // For a solid brush, start and end are the same color, so setting either one
                // changes both. For a gradient, First() and Last() throw if it has no stops.
                if (SolidBrush != null)
                    return SolidBrush.Color;
                else if (GradientBrush != null)
                    return GradientBrush.GradientStops.First().Color;
                else
                    return Colors.Transparent;
            }
            set
            {
                if (SolidBrush != null)
                {
                    SolidBrush.Color = value;
                    RaisePropertyChangedEvent("StartColor");
                }
                else if (GradientBrush != null)
                {
                    GradientBrush.GradientStops.First().Color = value;
                    RaisePropertyChangedEvent("StartColor");
                }
                else
                    throw new NotSupportedException();
            }
        }

        public Color EndColor
        {
            get
            {
                if (SolidBrush != null)
                    return SolidBrush.Color;
                else if (GradientBrush != null)
                    return GradientBrush.GradientStops.Last().Color;
                else
                    return Colors.Transparent;
            }
            set
            {
                if (SolidBrush != null)
                {
                    SolidBrush.Color = value;
                    RaisePropertyChangedEvent("EndColor");
                }
                else if (GradientBrush != null)
                {
                    GradientBrush.GradientStops.Last().Color = value;
                    RaisePropertyChangedEvent("EndColor");
                }
                else
                    throw new NotSupportedException();
            }
        }

        public int Red
        {
            get
            {
                return StartColor.R;
            }
            set
            {
                // Color is a struct, so it is copied, changed and assigned back through the
                // StartColor setter, which also raises StartColor. In the default unchecked
                // context the byte cast wraps, so 300 becomes 44.
                var temp = StartColor;
                temp.R = (byte)value;
                StartColor = temp;
                RaisePropertyChangedEvent("Red");
            }
        }

        public int Green
        {
            get
            {
                return StartColor.G;
            }
            set
            {
                var temp = StartColor;
                temp.G = (byte)value;
                StartColor = temp;
                RaisePropertyChangedEvent("Green");
            }
        }
        public int Blue
        {
            get
            {
                return StartColor.B;
            }
            set
            {
                var temp = StartColor;
                temp.B = (byte)value;
                StartColor = temp;
                RaisePropertyChangedEvent("Blue");
            }
        }

        public BrushFactory(Brush brush)
        {
            // The copy keeps edits from reaching the caller's brush. A clone of a frozen brush is
            // modifiable.
            Brush = brush.Clone();
        }

        private void SetBrushType(BrushType t)
        {
            // Returning early when the kind already matches keeps the existing brush with all of
            // its stops.
            if (t == BrushType)
                return;
            else if (t == BrushType.Linear)
            {
                // Colors are read from the old brush before the reassignment. An angle of 0 runs
                // the gradient horizontally.
                Brush = new LinearGradientBrush(StartColor, EndColor, 0);
            }
            else if (t == BrushType.Radial)
            {
                // EndColor goes to the center stop and StartColor to the outer stop. Afterwards
                // StartColor reads back the old end color.
                Brush = new RadialGradientBrush(EndColor, StartColor);
            }
            else if (t == BrushType.Solid)
            {
                // Only the start color survives. BrushType.None has no branch, so the brush is
                // left unchanged.
                Brush = new SolidColorBrush(StartColor);
            }
        }

        /// <summary>
        /// Defers entirely to the base lookup.
        /// </summary>
        public override object LookupProperty(SyncPath path, bool useDefault)
        {
            return base.LookupProperty(path, useDefault);
        }

        public override string ToString()
        {
            return Brush.ToString();
        }
    }

}
