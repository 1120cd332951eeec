/*
 * An on-screen maths keyboard that drives the embedded equation editor. The Loaded handler
 * attaches click handlers once, guarded by a flag: to the tagged Border keys in the keypad grids
 * and to the named control borders. Each time the control loads, it then focuses the editor after
 * a short delay. Letter, number and formula keys become ConsumeText or HandleUserCommand calls,
 * and those keys refocus the editor afterwards. Arrow and backspace keys become ConsumeKey calls.
 * OK captures the editor's LaTeX and image, clears the editor, then raises LateXValueChanged with
 * the captured values.
 */
using RalletraControl.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Windows.UI.Xaml.Media;
using static RalriRel.MathsEditorControl;

namespace RalriRel
{
    /// <summary>
    /// MathsEquationInputControl.xaml 的交互逻辑
    /// </summary>
    public partial class MathsEquationInputControl : UserControl
    {
        /// <summary>
        /// Raised by the hide-keyboard key. The control changes no visibility itself, so the
        /// subscriber decides what hiding means.
        /// </summary>
        public event EventHandler HiddenKeyboarded;
        public event EventHandler<MathsEquationEventArgs> LateXValueChanged;

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree. Without this flag
        /// every handler would be attached again, and each click would then act more than once.
        /// </summary>
        private bool buttonsHooked;

        public MathsEquationInputControl()
        {
            InitializeComponent();
            this.Loaded += MathsEquationInputControlLoaded;
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void OkMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Order matters: LaTeX and image are read before ClearValue, otherwise the event would
            // carry the emptied editor's content.
            string latex = editor.ToLateX();
            byte[] img = editor.GetImageBytes();
            editor.ClearValue();
            // By the time subscribers run, the editor is already empty and ready for the next
            // equation.
            LateXValueChanged?.Invoke(this, new MathsEquationEventArgs(latex, img));
        }

        /// <summary>
        /// 下一个
        /// </summary>
        private void NextMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Next and previous move the caret by sending the same arrow keys as a physical
            // keyboard.
            editor.ConsumeKey(Editor.GuiKey.ArrowRight);
        }

        /// <summary>
        /// 前一个
        /// </summary>
        private void PrevMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            editor.ConsumeKey(Editor.GuiKey.ArrowLeft);
        }

        /// <summary>
        /// 后退删除
        /// </summary>
        private void BackDeleteMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Deletes backwards through the editor's own key handling, so structure-aware deletion
            // is left to the editor.
            editor.ConsumeKey(Editor.GuiKey.Backspace);
        }

        /// <summary>
        /// 不等号
        /// </summary>
        private void CompareMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each of the four comparison borders hooked in Loaded matches one case by its Name.
            Border bd = sender as Border;
            if (bd != null)
            {
                Editor.CommandDetails details = null;
                switch (bd.Name)
                {
                    case "bdLT":
                        details = new Editor.CommandDetails
                        {
                            UnicodeString = "<",
                            CommandType = Editor.CommandType.Text
                        };
                        break;
                    case "bdRT":
                        details = new Editor.CommandDetails
                        {
                            UnicodeString = ">",
                            CommandType = Editor.CommandType.Text
                        };
                        break;
                    // The non-strict signs are inserted as plain text characters, the same way as
                    // the strict ones.
                    case "bdLTEqual":
                        details = new Editor.CommandDetails
                        {
                            UnicodeString = "⩽",
                            CommandType = Editor.CommandType.Text
                        };
                        break;
                    case "bdRTEqual":
                        details = new Editor.CommandDetails
                        {
                            UnicodeString = "⩾",
                            CommandType = Editor.CommandType.Text
                        };
                        break;
                }
                // Unlike the letter and formula keys, this path does not restore editor focus.
                editor.HandleUserCommand(details);
            }
        }

        private void HiddenKeyboardMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HiddenKeyboarded?.Invoke(this, EventArgs.Empty);
        }

        private void ConvertUpLowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The two icons flip together, so one stays shown as long as they start in opposite
            // states. A visible imgLower marks lower-case mode.
            imgUpper.Visibility = imgUpper.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            imgLower.Visibility = imgLower.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            // Runs after the toggles, so the new state decides the case. For example, once
            // imgLower has just become visible, a key labelled "A" is relabelled "a".
            gdLetterInput.GetLogicalChildrenByType<TextBlock>(true)?.ForEach(p => p.Text = imgLower.Visibility == Visibility.Visible ? p.Text.ToLower() : p.Text.ToUpper());
        }

        /// <summary>
        /// 字母和数字的按钮
        /// </summary>
        private void LetterNumButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Border bd = sender as Border;
            if (bd != null)
            {
                // A key inserts whatever its TextBlock currently shows, so the relabelling done by
                // the case toggle is what changes the case of inserted letters.
                TextBlock tb = bd.Child as TextBlock;
                if (tb != null)
                {
                    editor.ConsumeText(tb.Text);
                }
            }
            // Returns focus to the editor after clicking a keypad border, so the caret stays live.
            if (!editor.IsFocused)
            {
                editor.Focus();
            }
        }

        /// <summary>
        /// 公式的按钮
        /// </summary>
        private void EquationButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Editor.CommandDetails details = null;
            // The cast is unchecked. Loaded attaches this handler only to Borders tagged "Eq".
            string name = (sender as Border).Name;
            switch (name)
            {
                case "bdRootRadical":
                    details = new Editor.CommandDetails
                    {
                        CommandType = Editor.CommandType.nRoot,
                        CommandParam = 0,
                    };
                    break;
                case "bdRadical":
                    details = new Editor.CommandDetails
                    {
                        CommandType = Editor.CommandType.SquareRoot,
                        CommandParam = 0,
                    };
                    break;
                case "bdExponent":
                    details = new Editor.CommandDetails
                    {
                        CommandType = Editor.CommandType.Super,
                        CommandParam = Editor.Position.Right
                    };
                    break;
                // Same superscript as bdExponent, but pre-filled with "2" through DefaultValue.
                case "bdSquareExponent":
                    details = new Editor.CommandDetails
                    {
                        CommandType = Editor.CommandType.Super,
                        CommandParam = Editor.Position.Right,
                        DefaultValue = "2"
                    };
                    break;
                // Absolute value is built as a bracket pair with a vertical bar on each side,
                // passed as a two-element array.
                case "bdAbsolute":
                    details = new Editor.CommandDetails
                    {
                        CommandType = Editor.CommandType.LeftRightBracket,
                        CommandParam = new Editor.BracketSignType[2] { Editor.BracketSignType.LeftBar, Editor.BracketSignType.RightBar }
                    };
                    break;
                case "bdFraction":
                    details = new Editor.CommandDetails
                    {
                        CommandType = Editor.CommandType.DivRegular,
                        CommandParam = 0,
                    };
                    break;
                case "bdPie":
                    details = new Editor.CommandDetails
                    {
                        UnicodeString = "π",
                        CommandType = Editor.CommandType.Text
                    };
                    break;
                // Inserts the Chinese word 或 ("or") as text.
                case "bdOr":
                    details = new Editor.CommandDetails
                    {
                        UnicodeString = "或",
                        CommandType = Editor.CommandType.Text
                    };
                    break;
                // Inserts the Unicode minus sign U+2212 rather than the ASCII hyphen.
                case "bdMinus":
                    details = new Editor.CommandDetails
                    {
                        UnicodeString = "−",
                        CommandType = Editor.CommandType.Text
                    };
                    break;
                case "bdPlus":
                    details = new Editor.CommandDetails
                    {
                        UnicodeString = "+",
                        CommandType = Editor.CommandType.Text
                    };
                    break;
                case "bdPlusMinus":
                    details = new Editor.CommandDetails
                    {
                        UnicodeString = "±",
                        CommandType = Editor.CommandType.Text
                    };
                    break;
            }
            editor.HandleUserCommand(details);
            if (!editor.IsFocused)
            {
                editor.Focus();
            }
        }

        /// <summary>
        /// Declared async void because it is an event handler, so exceptions after the await are
        /// not returned to any caller.
        /// </summary>
        private async void MathsEquationInputControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!buttonsHooked)
            {
                buttonsHooked = true;
                // Keys are picked by their Tag within each grid. A Border with a different or null
                // Tag is never hooked. ToList is needed because ForEach is a List method.
                this.gdEquation.GetLogicalChildrenByType<Border>(true)?.Where(p => p.Tag?.ToString() == "Eq").ToList().ForEach(b =>
                {
                    b.MouseLeftButtonUp += EquationButtonMouseLeftButtonUp;
                });

                this.gdNum.GetLogicalChildrenByType<Border>(true)?.Where(p => p.Tag?.ToString() == "num").ToList().ForEach(b =>
                {
                    // Number and letter keys share one handler because both insert their label
                    // text.
                    b.MouseLeftButtonUp += LetterNumButtonMouseLeftButtonUp;
                });
                this.gdLetterInput.GetLogicalChildrenByType<Border>(true)?.Where(p => p.Tag?.ToString() == "Letter").ToList().ForEach(b =>
                {
                    b.MouseLeftButtonUp += LetterNumButtonMouseLeftButtonUp;
                });

                bdConvertUpLow.MouseLeftButtonUp += ConvertUpLowMouseLeftButtonUp;
                bdHiddenKeyboard.MouseLeftButtonUp += HiddenKeyboardMouseLeftButtonUp;
                bdLT.MouseLeftButtonUp += CompareMouseLeftButtonUp;
                bdRT.MouseLeftButtonUp += CompareMouseLeftButtonUp;
                bdLTEqual.MouseLeftButtonUp += CompareMouseLeftButtonUp;
                bdRTEqual.MouseLeftButtonUp += CompareMouseLeftButtonUp;
                bdBackDelete.MouseLeftButtonUp += BackDeleteMouseLeftButtonUp;
                bdPrev.MouseLeftButtonUp += PrevMouseLeftButtonUp;
                bdNext.MouseLeftButtonUp += NextMouseLeftButtonUp;
                bdOk.MouseLeftButtonUp += OkMouseLeftButtonUp;
            }

            // Runs on every Loaded, not only the first, so each time the keyboard loads, the
            // editor regains focus about 100 ms later.
            await Task.Delay(100);
            if (!editor.IsFocused)
            {
                editor.Focus();
            }
        }

        /// <summary>
        /// Lets the host put the caret back in the editor. Because it is async void, callers cannot
        /// await it, and focus arrives roughly 100 ms after the call returns.
        /// </summary>
        public async void SetFocus()
        {
            await Task.Delay(100);
            if (!editor.IsFocused)
            {
                editor.Focus();
            }
        }
    }

    /// <summary>
    /// Carries one submission from the OK key. Both values are set only through the constructor.
    /// </summary>
    public class MathsEquationEventArgs : EventArgs
    {
        public string LateXString { get; private set; }
        /// <summary>
        /// Bytes come from editor.GetImageBytes, so their image format is whatever the editor
        /// produces.
        /// </summary>
        public byte[] InputEquationImg { get; private set; }

        public MathsEquationEventArgs(string latex, byte[] imgBytes)
        {
            this.LateXString = latex;
            this.InputEquationImg = imgBytes;
        }
    }
}
