/*
 * Holds a text together with a start index, a length and bold, colour and mask settings, each
 * notifying through Set when it changes. No check keeps StartPosition and OperateLength inside
 * Text: a start of 10 with a length of 5 on a 12-character string is stored as given, and
 * Substring with those values would throw, so consumers must clamp first.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class TextOperateInfo : PropertyChangedBase
    {
        private string text;

        public string Text
        {
            get { return text; }
            set { Set(ref text, value); }
        }

        private int startPosition;

        public int StartPosition
        {
            get { return startPosition; }
            set { Set(ref startPosition, value); }
        }

        private int operateLength;

        public int OperateLength
        {
            get { return operateLength; }
            set { Set(ref operateLength, value); }
        }

        private bool isBold;

        public bool IsBold
        {
            get { return isBold; }
            set { Set(ref isBold, value); }
        }

        private string textColor;

        public string TextColor
        {
            get { return textColor; }
            set { Set(ref textColor, value); }
        }

        private bool isMask;

        public bool IsMask
        {
            get { return isMask; }
            set { Set(ref isMask, value); }
        }
        
    }
}
