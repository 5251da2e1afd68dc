/*
 * Holds shared icon, image and splitter settings in one lazily created instance reached through
 * Default. Its properties are plain fields whose defaults are 32, 24 and 16 for the icon sizes,
 * false for large images and 5 for the splitter. Setters store the value with no change
 * notification and no range checks.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;
    using System.Windows.Controls;

    public class GDP : DependencyObject
    {
        private double _mIconHolderSize = 32.0;
        private double _mIconItemSize = 24.0;
        private double _mIconSize = 16.0;
        private bool _mShowLargeImages = false;
        private double _mSplitterSize = 5.0;
        /// <summary>
        /// Created on the first read of Default; the private constructor stops other code from
        /// making more, so every later read returns this same object.
        /// </summary>
        private static GDP _smDefault = null;

        private GDP()
        {
        }

        public static GDP Default
        {
            get
            {
                if (_smDefault == null)
                {
                    _smDefault = new GDP();
                }
                return _smDefault;
            }
        }

        public double IconHolderSize
        {
            get
            {
                return this._mIconHolderSize;
            }
            set
            {
                this._mIconHolderSize = value;
            }
        }

        public double IconItemSize
        {
            get
            {
                return this._mIconItemSize;
            }
            set
            {
                this._mIconItemSize = value;
            }
        }

        public double IconSize
        {
            get
            {
                return this._mIconSize;
            }
            set
            {
                this._mIconSize = value;
            }
        }

        public bool ShowLargeImages
        {
            get
            {
                return this._mShowLargeImages;
            }
            set
            {
                this._mShowLargeImages = value;
            }
        }

        public double SplitterSize
        {
            get
            {
                return this._mSplitterSize;
            }
            set
            {
                this._mSplitterSize = value;
            }
        }
    }
}
