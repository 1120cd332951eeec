/*
 * Bindable top-header text, font size and margin. The margin is kept as a string, and
 * TitleFontSize starts at 18 until changed; each setter notifies through Set only on a real
 * change.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 顶部header
    /// </summary>
    public class HeaderInfo : PropertyChangedBase
    {
        private string title;

        public string Title
        {
            get { return title; }
            set { this.Set(ref title, value); }
        }

        private double titleFontSize = 18.0;

        public double TitleFontSize
        {
            get { return titleFontSize; }
            set { this.Set(ref titleFontSize, value); }
        }

        private string titleMargin;

        public string TitleMargin
        {
            get { return titleMargin; }
            set { this.Set(ref titleMargin, value); }
        }
    }
}
