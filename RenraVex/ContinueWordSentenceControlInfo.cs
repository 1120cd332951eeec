/*
 * Holds the state of one word slot in a word-continuation sentence control: its position, the
 * expected word, what was typed, and the flags and brush that drive how the slot is shown. Each
 * setter goes through Caliburn.Micro's Set and notifies only on change. IsCorrect is not computed
 * here by comparing InputWord with CorrentWord. Whoever checks the answer must set it, along with
 * IsShowErrorLine and InputTextForeground.
 */
using Caliburn.Micro;
using System.Windows.Media;

namespace RenraVex
{
    /// <summary>
    /// 接词句型控件信息的数据对象
    /// </summary>
    public class ContinueWordSentenceControlInfo : PropertyChangedBase
    {
        private int wordNo;

        public int WordNo
        {
            get { return wordNo; }
            set { this.Set(ref wordNo, value); }
        }

        private string correntWord;

        public string CorrentWord
        {
            get { return correntWord; }
            set { this.Set(ref correntWord, value); }
        }

        private string inputWord;

        public string InputWord
        {
            get { return inputWord; }
            set { this.Set(ref inputWord, value); }
        }

        private bool isWantInput;

        public bool IsWantInput
        {
            get { return isWantInput; }
            set { this.Set(ref isWantInput, value); }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.Set(ref isSelected, value); }
        }

        private bool isCorrect;

        public bool IsCorrect
        {
            get { return isCorrect; }
            set { this.Set(ref isCorrect, value); }
        }

        /// <summary>
        /// An int, so fractional opacity such as 0.5 cannot be stored; if bound to WPF Opacity, 0
        /// hides the slot and 1 shows it fully.
        /// </summary>
        private int wordOpacity;

        public int WordOpacity
        {
            get { return wordOpacity; }
            set { this.Set(ref wordOpacity, value); }
        }

        private bool isShowWord;

        /// <summary>
        /// 是否显示单词
        /// </summary>
        public bool IsShowWord
        {
            get { return isShowWord; }
            set { this.Set(ref isShowWord, value); }
        }

        private bool isShowInputWord;

        /// <summary>
        /// 是否显示输入的单词
        /// </summary>
        public bool IsShowInputWord
        {
            get { return isShowInputWord; }
            set { this.Set(ref isShowInputWord, value); }
        }

        private bool isShowErrorLine;

        /// <summary>
        /// 显示错误的线
        /// </summary>
        public bool IsShowErrorLine
        {
            get { return isShowErrorLine; }
            set { this.Set(ref isShowErrorLine, value); }
        }

        /// <summary>
        /// Brush is a DependencyObject, whose equality is by reference, so assigning a new brush of
        /// the same color still raises a change.
        /// </summary>
        private Brush inputTextForeground;

        /// <summary>
        /// 输入字体颜色
        /// </summary>
        public Brush InputTextForeground
        {
            get { return inputTextForeground; }
            set { this.Set(ref inputTextForeground, value); }
        }
    }
}
