/*
 * Shows a dictionary entry for the bound Word in a WPF user control. Setting Word calls
 * LoadWordDetailInfo, which fetches the entry through the view model taken from the DataContext
 * and rebuilds nine collapsible sections from XAML data templates. Each section has a header panel
 * and a content panel: the Set methods fill the content panels, start them hidden, and hide a
 * whole header when its list is empty. Header clicks and the open-all button toggle content panels
 * and keep the open-all label and arrows matching them. Voice clicks copy a fetched audio file
 * into a Temp folder and play it, while the +/- button adds the word to or removes it from the
 * user word table.
 */
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using ValdaTor;
using RalletraControl.Common;
using RalletraControl.DataBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Windows.UI.Xaml.Media;
using System.Linq;

namespace RalriRel
{
    /// <summary>
    /// WordDetailParaphraseControl.xaml 的交互逻辑
    /// </summary>
    public partial class WordDetailParaphraseControl : UserControl
    {
        /// <summary>
        /// Only the Loaded hook is set here; the mouse handlers for the add/remove, voice and
        /// open-all elements are attached later, in WordDetailParaphraseControlLoaded.
        /// </summary>
        public WordDetailParaphraseControl()
        {
            InitializeComponent();
            Loaded += WordDetailParaphraseControlLoaded;
        }

        /// <summary>
        /// Registers Word with OnWordChanged as its change callback, so every new value, including
        /// one pushed through a binding, reloads the whole entry; the default is null.
        /// </summary>
        public static readonly DependencyProperty WordProperty =
            DependencyProperty.Register("Word", typeof(string), typeof(WordDetailParaphraseControl), new PropertyMetadata(null, OnWordChanged));
        /// <summary>
        /// Defaults to false; when true, LoadWordDetailInfo also records the word and its
        /// description in the stored word cache list.
        /// </summary>
        public static readonly DependencyProperty IsWantCacheWordProperty =
            DependencyProperty.Register("IsWantCacheWord", typeof(bool), typeof(WordDetailParaphraseControl), new PropertyMetadata(false));

        /// <summary>
        /// Refreshed from DataContext on every Word change; all data fetches, notifications and
        /// loading indicators in this control go through it, so it is null until Word is first set.
        /// </summary>
        private ViewModelBase vmb = null;
        /// <summary>
        /// PlayUrl of the last loaded entry, kept so the add button can store it with the word.
        /// </summary>
        private string playUrl;

        public bool IsWantCacheWord
        {
            get { return (bool)GetValue(IsWantCacheWordProperty); }
            set { SetValue(IsWantCacheWordProperty, value); }
        }

        public string Word
        {
            get { return (string)GetValue(WordProperty); }
            set { SetValue(WordProperty, value); }
        }

        /// <summary>
        /// Casts d back to the control, refreshes vmb from its current DataContext and reloads. A
        /// null new value fails the string check and leaves the shown entry untouched, while an
        /// empty string reaches LoadWordDetailInfo, which hides spRoot.
        /// </summary>
        private static async void OnWordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)//源单词字段与父窗体tbWord绑定的方法
        {
            if (e.NewValue is string)
            {
                WordDetailParaphraseControl control = d as WordDetailParaphraseControl;
                control.vmb = control.DataContext as ViewModelBase;
                await control.LoadWordDetailInfo();
            }
        }

        /// <summary>
        /// Runs a lookup for the text carried in e.StringValue through the view model, showing the
        /// loading text while it runs.
        /// </summary>
        private async void SelectedTextChanged(object sender, SolnoroBaseEventArgs e)
        {
            await vmb.LoadingDataOperateInfo(vmb.SeachRowingWordInfo(e.StringValue), "加载中");
        }

        private void SentenceSoundClick(object sender, RoutedEventArgs e)//播放例句音频
        {
            // The URL comes from the button's Tag, which SetWordSenetenceInfo fills with the
            // sentence's Voice value; a missing or empty Tag leaves the current media source as it
            // is. This local shadows the playUrl field.
            string playUrl = (sender as Button).Tag as string;
            if (playUrl != null && !string.IsNullOrEmpty(playUrl))
            {
                media.Source = new Uri(playUrl, UriKind.RelativeOrAbsolute);//要播放的音标url,必须设置成媒体控件的播放源才能播放音频
            }
        }

        private void TitleContentClick(object sender, MouseButtonEventArgs e)//点击折叠内容
        {
            // Each section header is a Grid whose DataContext is its title string; the title picks
            // which content panel to toggle. A title not listed in the switch flips only the
            // arrows.
            Grid grd = sender as Grid;
            if (grd != null)
            {
                // These pOpen and pClose are the clicked header's own arrows, found by name from
                // it, and are distinct from the open-all arrows of the same names set further
                // down.
                var op = grd.FindName("pOpen") as System.Windows.Shapes.Path;
                var cl = grd.FindName("pClose") as System.Windows.Shapes.Path;
                op.Visibility = op.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
                cl.Visibility = cl.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
                switch (grd.DataContext.ToString())
                {
                    case "短语词组":
                        {
                            spPhraseContent.Visibility = spPhraseContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                    case "柯林斯英汉双解词典":
                        {
                            spCollinsContent.Visibility = spCollinsContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                    case "21世纪大英汉词典":
                        {
                            spCenturyContent.Visibility = spCenturyContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                    case "例句":
                        {
                            spSentenceContent.Visibility = spSentenceContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                    case "同义词":
                        {
                            spSynonymContent.Visibility = spSynonymContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                    case "反义词":
                        {
                            spAntonymContent.Visibility = spAntonymContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                    case "词汇辨析":
                        {
                            spWordAnalyseContent.Visibility = spWordAnalyseContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                    case "英英释义":
                        {
                            spEnMeaningContent.Visibility = spEnMeaningContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                    case "网络释义":
                        {
                            spWebMeaningContent.Visibility = spWebMeaningContent.Visibility == Visibility.Visible ?
                            Visibility.Hidden : Visibility.Visible;
                            break;
                        }
                }
                // After the toggle the open-all label is recomputed from the visible Item panels,
                // so sections hidden for an empty list do not count. It reads 折叠全部 (collapse all)
                // only when, for every such panel, the first nested StackPanel returned by
                // GetFirstLogicalChildByType is visible. Example: three visible sections with two
                // open give 2 >= 3, which is false, so the label becomes 打开全部 (open all) and the
                // pOpen arrow shows.
                var spList = spRoot.GetLogicalChildrenByType<StackPanel>(true)?.Where(p => p.Tag?.ToString() == "Item" && p.Visibility == Visibility.Visible);
                if (spList != null && spList.Count() > 0)
                {
                    if (spList.Count(p => p.GetFirstLogicalChildByType<StackPanel>(true, "")?.Visibility == Visibility.Visible) >= spList.Count())
                    {
                        tbOpenAll.Text = "折叠全部";
                        pOpen.Visibility = Visibility.Hidden;
                        pClose.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tbOpenAll.Text = "打开全部";
                        pOpen.Visibility = Visibility.Visible;
                        pClose.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        private void AllOpenCloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The current label sets the mode: while it reads 打开全部, every visible Item section's
            // content panel is made Visible, otherwise Hidden. The label and arrows then switch to
            // the other mode.
            var spList = this.spRoot.GetLogicalChildrenByType<StackPanel>(true)?.Where(p => p.Tag?.ToString() == "Item" && p.Visibility == Visibility.Visible);
            if (spList != null && spList.Count() > 0)
            {
                spList.ForEach(p =>
                {
                    // Each section's arrows are flipped from their current state, while its
                    // content visibility below is set outright from the label.
                    var op = p.GetFirstLogicalChildByType<System.Windows.Shapes.Path>(true, "pOpen");
                    var cl = p.GetFirstLogicalChildByType<System.Windows.Shapes.Path>(true, "pClose");
                    if (op != null && cl != null)
                    {
                        op.Visibility = op.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
                        cl.Visibility = cl.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
                    }
                    var cont = p.GetFirstLogicalChildByType<StackPanel>(true, "");
                    if (cont != null)
                    {
                        cont.Visibility = tbOpenAll.Text == "打开全部" ? Visibility.Visible : Visibility.Hidden;
                    }
                });
                // The label changes only after the loop, because the loop reads it to choose the
                // target visibility; changing it first would invert the result.
                if (tbOpenAll.Text == "打开全部")
                {
                    tbOpenAll.Text = "折叠全部";
                    pOpen.Visibility = Visibility.Hidden;
                    pClose.Visibility = Visibility.Visible;
                }
                else
                {
                    tbOpenAll.Text = "打开全部";
                    pOpen.Visibility = Visibility.Visible;
                    pClose.Visibility = Visibility.Hidden;
                }
            }
        }

        private async void USEnglishVoiceMouseLeftButtonUp(object sender, MouseButtonEventArgs e)//播放美式读音
        {
            // Passing true asks the view model for the US recording; a null or empty path means it
            // could not be obtained, and the user is told to check the network.
            string path = await vmb.GetAndSaveWordPronouncePath(Word, true);
            if (string.IsNullOrEmpty(path))
            {
                vmb?.NotifyInfo("获取单词读音失败,请检查网络", false);
                return;
            }
            // The playable copy lives in Temp under the application base directory, named from the
            // EncryptString result for the word plus "us". The input therefore differs from the
            // one for the British copy, which uses the plain word. An existing copy is reused and
            // not overwritten, so repeated clicks skip the copy.
            string playPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"{QuaroDor.Common.EncryptString(0, Word + "us", true)}.mp3");
            if (!File.Exists(playPath))
            {
                File.Copy(path, playPath);
            }
            media.Source = new Uri(playPath, UriKind.RelativeOrAbsolute);//要播放的音标url,必须设置成媒体控件的播放源才能播放音频
        }

        private async void EnglishVoiceMouseLeftButtonUp(object sender, MouseButtonEventArgs e)//播放英式读音
        {
            // Same flow as the US handler: false selects the British recording, and the plain word
            // feeds the file name.
            string path = await vmb.GetAndSaveWordPronouncePath(Word, false);
            if (string.IsNullOrEmpty(path))
            {
                vmb?.NotifyInfo("获取单词读音失败,请检查网络", false);
                return;
            }
            string playPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"{QuaroDor.Common.EncryptString(0, Word, true)}.mp3");
            if (!File.Exists(playPath))
            {
                File.Copy(path, playPath);
            }
            media.Source = new Uri(playPath, UriKind.RelativeOrAbsolute);//要播放的音标url,必须设置成媒体控件的播放源才能播放音频
        }

        private async void WordAddDelMouseLeftButtonUp(object sender, MouseButtonEventArgs e)//添加删除按钮事件
        {
            // Word is read once into a local, so the query lambda and the later calls all use the
            // same value even if the property changes during the awaits.
            var word = Word;
            // The tbWordOp text doubles as state: + stands for a word not yet in the user word
            // table, - for one that is. Both branches query the table first. When the query
            // disagrees with the label, nothing happens at all, not even a relabel.
            if (tbWordOp.Text == "+")
            {
                var res = await UserDBContext.Instance.IsContainsEntity<UserWordTable>(p => p.WordName == word);//先判断是否已加入生词库
                if (!res)
                {
                    // Stores the runENSpell text, the description and the playUrl saved by
                    // SetWordBaseInfo alongside the word.
                    await vmb.WordInfoOperate(ParaphraseWordOper.Add, word, runENSpell.Text, tbDesc.Text, playUrl, 0, 1, 0, true);//执行添加方法
                    vmb.NotifyInfo("添加单词成功", false);
                    tbWordOp.Text = "-";
                }
            }
            else if (tbWordOp.Text == "-")
            {
                var res = await UserDBContext.Instance.IsContainsEntity<UserWordTable>(p => p.WordName == word);//先判断数据库中是否已有该单词
                if (res)
                {
                    // Deletion needs only the word, so the text arguments are empty.
                    await vmb.WordInfoOperate(ParaphraseWordOper.Del, word, "", "", "", 0, 1, 0, true);//执行删除方法
                    vmb.NotifyInfo("删除单词成功", false);
                    tbWordOp.Text = "+";
                }
            }
        }

        private void WordDetailParaphraseControlLoaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself first, because Loaded fires again whenever the control re-enters the
            // visual tree. Without this the mouse handlers would be attached again on each load,
            // and one click would run them several times.
            Loaded -= WordDetailParaphraseControlLoaded;
            this.bdAddDel.MouseLeftButtonUp += WordAddDelMouseLeftButtonUp;
            this.imgEn.MouseLeftButtonUp += EnglishVoiceMouseLeftButtonUp;
            this.imgUs.MouseLeftButtonUp += USEnglishVoiceMouseLeftButtonUp;
            this.spAll.MouseLeftButtonUp += AllOpenCloseMouseLeftButtonUp;
        }

        private void SetEnEnMeaningInfo(List<WordEnEnMeaningInfo> weemList)//英英释义相关
        {
            // Builds one block per meaning type from EnMeaningContentDataTemplate. Under each
            // block it adds one numbered row per TitleList entry, taken from the spWType panel's
            // own spWTypeListItemTemplate resource, and numbering restarts at 1 for each type.
            // With a null or empty list the whole spEnMeaning section is hidden instead.
            if (weemList?.Count > 0)
            {
                weemList.ForEach(p =>
                {
                    // LoadContent builds a fresh element tree from the template on each call, so
                    // every item gets its own named elements, which FindName on that copy then
                    // reaches.
                    var spEnMeaningType = (this.Resources["EnMeaningContentDataTemplate"] as DataTemplate).LoadContent() as StackPanel;
                    if (spEnMeaningType != null)
                    {
                        (spEnMeaningType.FindName("tbType") as TextBlock).Text = p.Type;
                        var spList = spEnMeaningType.FindName("spWType") as StackPanel;
                        for (int i = 0; i < p.TitleList.Count; i++)
                        {
                            var eemitem = (spList.Resources["spWTypeListItemTemplate"] as DataTemplate).LoadContent() as Grid;
                            if (eemitem != null)
                            {
                                (eemitem.FindName("tbNo") as TextBlock).Text = $"{i + 1}.";
                                (eemitem.FindName("kkstbEn") as SolnoRoSpecialTextBlock).Text = p.TitleList[i];
                                spList.Children.Add(eemitem);
                            }
                        }
                        spEnMeaningContent.Children.Add(spEnMeaningType);
                    }
                });
                // Content starts hidden, so a freshly loaded section shows only its header until
                // the header or the open-all button is clicked.
                spEnMeaningContent.Visibility = Visibility.Hidden;
            }
            else
            {
                spEnMeaning.Visibility = Visibility.Hidden;
            }
        }

        private void SetWordAnalyseInfo(List<WordResembleInfo> wrList)//词汇辨析相关
        {
            // One Grid per entry from WordAnalyseContentDataTemplate, showing Discrimination and
            // CnDesc; a null or empty list hides spWordAnalyse entirely.
            if (wrList?.Count > 0)
            {
                wrList?.ForEach(p =>
                {
                    var spWAWord = (this.Resources["WordAnalyseContentDataTemplate"] as DataTemplate).LoadContent() as Grid;
                    if (spWAWord != null)
                    {
                        (spWAWord.FindName("tbType") as TextBlock).Text = p.Discrimination;
                        (spWAWord.FindName("tbCn") as TextBlock).Text = p.CnDesc;
                        spWordAnalyseContent.Children.Add(spWAWord);
                    }
                });
                spWordAnalyseContent.Visibility = Visibility.Hidden;
            }
            else
            {
                spWordAnalyse.Visibility = Visibility.Hidden;
            }
        }

        private void SetWordSynonymAntonymInfo(List<WordResembleInfo> wrList, bool syn)//同反义词相关
        {
            // Shared by synonyms and antonyms: syn picks both the content panel to fill and the
            // header to hide when the list is empty. Each row shows Type with a trailing period,
            // so a Type of n gives "n.", followed by the Words text.
            if (wrList?.Count > 0)
            {
                wrList?.ForEach(p =>
                {
                    var spWAWord = (this.Resources["SynonymAntonymContentDataTemplate"] as DataTemplate).LoadContent() as Grid;
                    if (spWAWord != null)
                    {
                        (spWAWord.FindName("tbType") as TextBlock).Text = $"{p.Type}.";
                        (spWAWord.FindName("kkstbEn") as SolnoRoSpecialTextBlock).Text = p.Words;
                        if (syn)
                        {
                            spSynonymContent.Children.Add(spWAWord);
                        }
                        else
                        {
                            spAntonymContent.Children.Add(spWAWord);
                        }
                    }
                });
                if (syn)
                {
                    spSynonymContent.Visibility = Visibility.Hidden;
                }
                else
                {
                    spAntonymContent.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (syn)
                {
                    spSynonym.Visibility = Visibility.Hidden;
                }
                else
                {
                    spAntonym.Visibility = Visibility.Hidden;
                }
            }
        }

        private void SetWordSenetenceInfo(List<WordExampleInfo> weList)//例句相关
        {
            // Rows are numbered from 1, so the third sentence shows "3.". The English line gets
            // the current Word as FocusWord, and the Voice value goes into btnImg's Tag, where
            // SentenceSoundClick reads it.
            if (weList?.Count > 0)
            {
                for (int i = 0; i < weList.Count; i++)
                {
                    var spSWord = (this.Resources["SentenceContentDataTemplate"] as DataTemplate).LoadContent() as Grid;
                    if (spSWord != null)
                    {
                        (spSWord.FindName("tbNo") as TextBlock).Text = $"{i + 1}.";
                        var kkstbEn = (spSWord.FindName("kkstbEn") as SolnoRoSpecialTextBlock);
                        kkstbEn.Text = weList[i].EnExample;
                        kkstbEn.FocusWord = Word;
                        (spSWord.FindName("tbCn") as TextBlock).Text = weList[i].CnExample;
                        (spSWord.FindName("btnImg") as Button).Tag = weList[i].Voice;
                        spSentenceContent.Children.Add(spSWord);
                    }
                }
                spSentenceContent.Visibility = Visibility.Hidden;
            }
            else
            {
                spSentence.Visibility = Visibility.Hidden;
            }
        }

        private void SetWordCenturyInfo(List<WordCenturyInfo> wcList)//世纪相关
        {
            // Two levels: one block per Type, each holding rows in its own spWType panel that are
            // numbered from 1 again in every block.
            if (wcList?.Count > 0)
            {
                for (int i = 0; i < wcList.Count; i++)
                {
                    var spCenturyType = (this.Resources["CenturyContentDataTemplate"] as DataTemplate).LoadContent() as StackPanel;
                    if (spCenturyType != null)
                    {
                        (spCenturyType.FindName("tbType") as TextBlock).Text = wcList[i].Type;
                        var spList = spCenturyType.FindName("spWType") as StackPanel;
                        for (int j = 0; j < wcList[i].CenturyExampleList.Count; j++)
                        {
                            var centItem = (spList.Resources["spWTypeListItemTemplate"] as DataTemplate).LoadContent() as Grid;
                            if (centItem != null)
                            {
                                (centItem.FindName("tbNo") as TextBlock).Text = $"{j + 1}.";
                                (centItem.FindName("tbMean") as TextBlock).Text = wcList[i].CenturyExampleList[j].Desc;
                                var tbEnEx = (centItem.FindName("tbEnEx") as TextBlock);
                                // An empty English or Chinese example hides its TextBlock instead
                                // of showing a blank line, so a sense with a description but no
                                // example shows only tbNo and tbMean.
                                if (string.IsNullOrEmpty(wcList[i].CenturyExampleList[j].ExampleInfo.EnExample))
                                {
                                    tbEnEx.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    tbEnEx.Text = wcList[i].CenturyExampleList[j].ExampleInfo.EnExample;
                                }
                                var tbCnEx = (centItem.FindName("tbCnEx") as TextBlock);
                                if (string.IsNullOrEmpty(wcList[i].CenturyExampleList[j].ExampleInfo.CnExample))
                                {
                                    tbCnEx.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    tbCnEx.Text = wcList[i].CenturyExampleList[j].ExampleInfo.CnExample;
                                }
                                spList.Children.Add(centItem);
                            }
                        }
                        spCenturyContent.Children.Add(spCenturyType);
                    }
                }
                spCenturyContent.Visibility = Visibility.Hidden;
            }
            else
            {
                spCentury.Visibility = Visibility.Hidden;
            }
        }

        private void SetWordCollinsInfo(List<WordCollinsInfo> wcList)//柯林斯相关
        {
            // Each sense is numbered from 1 and shows Type, English and Chinese text in Runs, plus
            // only the first entry of ExampleList. The 例： (example:) prefix is written even when
            // ExampleList is null or empty, in which case that line shows just the prefix.
            if (wcList?.Count > 0)
            {
                for (int i = 0; i < wcList.Count; i++)
                {
                    var spCollinsWord = (this.Resources["CollinsContentDataTemplate"] as DataTemplate).LoadContent() as Grid;
                    if (spCollinsWord != null)
                    {
                        (spCollinsWord.FindName("tbNo") as TextBlock).Text = $"{i + 1}.";
                        (spCollinsWord.FindName("runType") as Run).Text = wcList[i].Type;
                        (spCollinsWord.FindName("runEn") as Run).Text = wcList[i].EnExample;
                        (spCollinsWord.FindName("runCn") as Run).Text = wcList[i].CnExample;
                        (spCollinsWord.FindName("tbEnEx") as TextBlock).Text = $"例：{wcList[i].ExampleList?.FirstOrDefault()?.EnExample}";
                        (spCollinsWord.FindName("tbCnEx") as TextBlock).Text = wcList[i].ExampleList?.FirstOrDefault()?.CnExample;
                        spCollinsContent.Children.Add(spCollinsWord);
                    }
                }
                spCollinsContent.Visibility = Visibility.Hidden;
            }
            else
            {
                spCollins.Visibility = Visibility.Hidden;
            }
        }

        private void SetWordPhraseWebMeaningInfo(List<WordExampleInfo> phrList, bool isWeb)//短语相关
        {
            // Serves both phrases and web meanings from the same PhraseContentDataTemplate; isWeb
            // chooses spWebMeaningContent and spWebMeaning over spPhraseContent and spPhrase. Rows
            // are numbered from 1 and get the current Word as FocusWord.
            if (phrList?.Count > 0)
            {
                for (int i = 0; i < phrList.Count; i++)
                {
                    var spPWord = (this.Resources["PhraseContentDataTemplate"] as DataTemplate).LoadContent() as Grid;
                    if (spPWord != null)
                    {
                        (spPWord.FindName("tbNo") as TextBlock).Text = $"{i + 1}.";
                        var kkstbEn = (spPWord.FindName("kkstbEn") as SolnoRoSpecialTextBlock);
                        kkstbEn.Text = phrList[i].EnExample;
                        kkstbEn.FocusWord = Word;
                        (spPWord.FindName("tbCn") as TextBlock).Text = phrList[i].CnExample;
                        if (isWeb)
                        {
                            spWebMeaningContent.Children.Add(spPWord);
                        }
                        else
                        {
                            spPhraseContent.Children.Add(spPWord);
                        }
                    }
                }
                if (isWeb)
                {
                    spWebMeaningContent.Visibility = Visibility.Hidden;
                }
                else
                {
                    spPhraseContent.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (isWeb)
                {
                    spWebMeaning.Visibility = Visibility.Hidden;
                }
                else
                {
                    spPhrase.Visibility = Visibility.Hidden;
                }
            }
        }

        private async System.Threading.Tasks.Task SetWordBaseInfo(WordDetailInfo info)
        {
            // Fills the header fields and remembers PlayUrl for WordAddDelMouseLeftButtonUp; a
            // null info leaves the previous header text in place. The +/- label comes from
            // querying the user word table for info.Word.
            if (info != null)
            {
                playUrl = info.PlayUrl;
                tbWord.Text = info.Word;
                runENSpell.Text = info.EnSpell;
                runUSSpell.Text = info.USSpell;
                tbDesc.Text = info.Desc.Trim();
                tbWordOp.Text = await UserDBContext.Instance.IsContainsEntity<UserWordTable>(p => p.WordName == info.Word) ? "-" : "+";
            }
        }

        /// <summary>
        /// 加载数据详情内容
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task LoadWordDetailInfo()
        {
            // An empty Word hides the whole entry and returns before any loading indicator is
            // shown.
            if (string.IsNullOrEmpty(Word))
            {
                spRoot.Visibility = Visibility.Hidden;
                return;
            }
            // The loading text is shown before the fetch and cleared at the end whether or not
            // data came back. A result with null Data leaves the previous sections as they were.
            vmb?.LoadingOperate("加载中");
            var res = await vmb.DataHandle(() => UserService.ServiceInstance.GetWordAllInfo(Word), true);
            if (res?.Data != null)
            {
                await SetWordBaseInfo(res.Data.DetailInfo);
                // Every header is made visible again and every content panel emptied before
                // refilling, because the Set methods only add children and only ever hide headers.
                // Without this reset, a word loaded after one with an empty section would keep
                // that section hidden and append its rows to the old ones.
                foreach (var sec in new UIElement[] { spPhrase, spCollins, spCentury, spSentence, spSynonym, spAntonym, spWordAnalyse, spEnMeaning, spWebMeaning })
                    sec.Visibility = Visibility.Visible;
                foreach (var cont in new Panel[] { spPhraseContent, spCollinsContent, spCenturyContent, spSentenceContent, spSynonymContent, spAntonymContent, spWordAnalyseContent, spEnMeaningContent, spWebMeaningContent })
                    cont.Children.Clear();
                // Each Set call either fills its content panel and hides it, or hides its header
                // when its list is null or empty.
                SetWordPhraseWebMeaningInfo(res.Data.WordPhrase, false);
                SetWordCollinsInfo(res.Data.CollinsWordInfo);
                SetWordCenturyInfo(res.Data.CenturyWordInfo);
                SetWordSenetenceInfo(res.Data.ExampleSentence);
                SetWordSynonymAntonymInfo(res.Data.SynonymInfo, true);
                SetWordSynonymAntonymInfo(res.Data.AntonymInfo, false);
                SetWordAnalyseInfo(res.Data.WordAnalyseInfo);
                SetEnEnMeaningInfo(res.Data.EnMeaningInfo);
                SetWordPhraseWebMeaningInfo(res.Data.WebMeaningInfo, true);
                // The entry is shown only after every section has been rebuilt.
                spRoot.Visibility = Visibility.Visible;
                if (IsWantCacheWord)
                {
                    // The stored dictionary under the WordCacheListLog key maps each word to its
                    // description. A word already present is not rewritten, so its first stored
                    // description is kept. When nothing is stored yet a new dictionary is started;
                    // loading apple first would save {apple: its Desc}.
                    var dList = await vmb?.GetContentInfo<Dictionary<string, string>>("WordCacheListLog");
                    if (dList?.ContainsKey(Word) != true)
                    {
                        dList ??= new Dictionary<string, string>();
                        dList[Word] = res.Data.DetailInfo.Desc;
                        await vmb?.SaveContentInfo(dList, "WordCacheListLog");
                    }
                }
            }
            // Clears the loading text set at the start. It runs after both filled and empty
            // results, but not after the early return for an empty Word.
            vmb?.LoadingOperate("");
        }
    }
}
