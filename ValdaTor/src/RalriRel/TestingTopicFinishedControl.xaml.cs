/*
 * A WPF user control that shows the result of a finished test: a score with a wave fill tinted by
 * pass or fail, a list of per-topic results tinted by correctness, and three pluggable content
 * slots (header, bottom and title op). Dependency properties hold every input. The ResultList and
 * ScoreValue change callbacks write straight into named elements, while the Loaded handler binds
 * the remaining elements to the other properties with the control itself as source. Click handlers
 * re-raise user actions as the control's own events, or ask the DataContext to go back a page.
 */
using QuaroDor;
using ValdaTor;
using RenraVex;
using RalletraControl.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RalriRel
{
    /// <summary>
    /// TestingTopicFinishedControl.xaml 的交互逻辑
    /// </summary>
    public partial class TestingTopicFinishedControl : UserControl
    {
        /// <summary>
        /// Defaults to Visible. On Loaded it is bound to both gdTRTitle and icResultList, so this
        /// one value shows or hides the result header and the result list together.
        /// </summary>
        public static readonly DependencyProperty TestResultVisibilityProperty =
            DependencyProperty.Register(nameof(TestResultVisibility),
            typeof(Visibility),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(Visibility.Visible)
            );
        public Visibility TestResultVisibility
        { get { return (Visibility)GetValue(TestResultVisibilityProperty); } set { SetValue(TestResultVisibilityProperty, value); } }

        public TestingTopicFinishedControl()
        {
            InitializeComponent();
            // Elements are bound in Loaded rather than here, but values set earlier still reach
            // them, because a binding reads the source property's current value when it is
            // attached.
            Loaded += TestingTopicFinishedControlLoaded;
        }

        /// <summary>
        /// Title op slot, made of content, template and template selector, all defaulting to null.
        /// None has a change callback; they reach cpTopTitleOp only through the bindings made on
        /// Loaded. As usual for a ContentPresenter, the selector is consulted only while the
        /// template is null.
        /// </summary>
        public static readonly DependencyProperty TitleOpContentTemplateSelectorProperty = DependencyProperty.Register(nameof(TitleOpContentTemplateSelector),
            typeof(DataTemplateSelector),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public DataTemplateSelector TitleOpContentTemplateSelector
        { get { return (DataTemplateSelector)GetValue(TitleOpContentTemplateSelectorProperty); } set { SetValue(TitleOpContentTemplateSelectorProperty, value); } }

        public static readonly DependencyProperty TitleOpContentTemplateProperty = DependencyProperty.Register(nameof(TitleOpContentTemplate),
            typeof(DataTemplate),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public DataTemplate TitleOpContentTemplate
        { get { return (DataTemplate)GetValue(TitleOpContentTemplateProperty); } set { SetValue(TitleOpContentTemplateProperty, value); } }

        public static readonly DependencyProperty TitleOpContentProperty = DependencyProperty.Register(nameof(TitleOpContent),
            typeof(object),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public object TitleOpContent
        { get { return GetValue(TitleOpContentProperty); } set { SetValue(TitleOpContentProperty, value); } }

        /// <summary>
        /// Bottom slot, bound to cpBottom on Loaded, with the same null defaults and the same
        /// template-over-selector rule as the title op slot.
        /// </summary>
        public static readonly DependencyProperty BottomContentTemplateSelectorProperty = DependencyProperty.Register(nameof(BottomContentTemplateSelector),
            typeof(DataTemplateSelector),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public DataTemplateSelector BottomContentTemplateSelector
        { get { return (DataTemplateSelector)GetValue(BottomContentTemplateSelectorProperty); } set { SetValue(BottomContentTemplateSelectorProperty, value); } }

        public static readonly DependencyProperty BottomContentTemplateProperty = DependencyProperty.Register(nameof(BottomContentTemplate),
            typeof(DataTemplate),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public DataTemplate BottomContentTemplate
        { get { return (DataTemplate)GetValue(BottomContentTemplateProperty); } set { SetValue(BottomContentTemplateProperty, value); } }

        public static readonly DependencyProperty BottomContentProperty = DependencyProperty.Register(nameof(BottomContent),
            typeof(object),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public object BottomContent
        { get { return GetValue(BottomContentProperty); } set { SetValue(BottomContentProperty, value); } }

        /// <summary>
        /// Header slot, bound to cpHeader on Loaded, following the same pattern.
        /// </summary>
        public static readonly DependencyProperty HeaderContentTemplateSelectorProperty = DependencyProperty.Register(nameof(HeaderContentTemplateSelector),
            typeof(DataTemplateSelector),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public DataTemplateSelector HeaderContentTemplateSelector
        { get { return (DataTemplateSelector)GetValue(HeaderContentTemplateSelectorProperty); } set { SetValue(HeaderContentTemplateSelectorProperty, value); } }

        public static readonly DependencyProperty HeaderContentTemplateProperty = DependencyProperty.Register(nameof(HeaderContentTemplate),
            typeof(DataTemplate),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public DataTemplate HeaderContentTemplate
        { get { return (DataTemplate)GetValue(HeaderContentTemplateProperty); } set { SetValue(HeaderContentTemplateProperty, value); } }

        public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register(nameof(HeaderContent),
            typeof(object),
            typeof(TestingTopicFinishedControl),
            new PropertyMetadata(null));

        public object HeaderContent
        { get { return GetValue(HeaderContentProperty); } set { SetValue(HeaderContentProperty, value); } }

        /// <summary>
        /// Has no binding to the list; OnResultListChanged colours the items and pushes them into
        /// icResultList by hand.
        /// </summary>
        public static readonly DependencyProperty ResultListProperty =
       DependencyProperty.Register(nameof(ResultList),
           typeof(IEnumerable<TestingTopicResultInfo>),
           typeof(TestingTopicFinishedControl),
           new PropertyMetadata(null, OnResultListChanged)
           );

        public IEnumerable<TestingTopicResultInfo> ResultList
        { get { return (IEnumerable<TestingTopicResultInfo>)GetValue(ResultListProperty); } set { SetValue(ResultListProperty, value); } }

        /// <summary>
        /// Default is -1. Registration defaults never fire the callback, so runScore keeps its XAML
        /// text until a value is set. Setting 0 does fire it, because 0 differs from -1.
        /// </summary>
        public static readonly DependencyProperty ScoreValueProperty =
       DependencyProperty.Register(nameof(ScoreValue),
           typeof(double),
           typeof(TestingTopicFinishedControl),
           new PropertyMetadata(-1D, OnScoreValueChanged)
           );

        public double ScoreValue
        { get { return (double)GetValue(ScoreValueProperty); } set { SetValue(ScoreValueProperty, value); } }

        /// <summary>
        /// Shown through the binding from tbTitle made on Loaded.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
      DependencyProperty.Register(nameof(Title),
          typeof(string),
          typeof(TestingTopicFinishedControl),
          new PropertyMetadata("测试报告")
          );

        public string Title
        { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }


        private static void OnResultListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value or an empty sequence skips the whole block, so icResultList keeps
            // whatever items it showed before. Count() enumerates the sequence once here, and it
            // is enumerated again below.
            var ls = e.NewValue as IEnumerable<TestingTopicResultInfo>;
            if (ls != null
               && ls is not null && ls?.Count() > 0)
            {
                var ctrl = d as TestingTopicFinishedControl;
                ls?.ForEach(p =>
                {
                    // Writes onto each item the colour string of an application brush resource:
                    // "IconBackground" when the item is correct, otherwise "TextErrorForeground".
                    // Color.ToString yields the #AARRGGBB hex form. If the resource is missing or
                    // is not a SolidColorBrush, the cast gives null and this line throws.
                    p.BGColor = ((Application.Current.Resources[p.IsCorrect ? "IconBackground" : "TextErrorForeground"]) as System.Windows.Media.SolidColorBrush).Color.ToString();
                });
                // Assigns ItemsSource directly, replacing any earlier collection instead of
                // binding to it.
                ctrl.icResultList.ItemsSource = ls?.ToBindableCollection();
            }
        }

        private static void OnScoreValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Always matches for this double property; the pattern only unboxes NewValue.
            if (e.NewValue is double value)
            {
                var ctrl = d as TestingTopicFinishedControl;
                // Uses the plain current-culture ToString with no rounding, so 87.5 shows as
                // "87.5".
                ctrl.runScore.Text = value.ToString();

                // Pass threshold is 60 inclusive: 60 picks "IconBackground", 59.9 picks
                // "TextErrorForeground".
                ctrl.scWavePB.WaveFill = (Application.Current.Resources[value >= 60 ? "IconBackground" : "TextErrorForeground"]) as System.Windows.Media.SolidColorBrush;
            }
        }

        /// <summary>
        /// Raised with empty args by ResetTesting, so listeners get no extra data.
        /// </summary>
        public event EventHandler ResetTestingClick;

        public event EventHandler NextTestingClick;

        /// <summary>
        /// Carries a zero-based topic index in IntValue, filled in by TopicNoMouseLeftButtonUp.
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> TopicSelectionChanged;

        /// <summary>
        /// Only forwards the routed click as NextTestingClick; nothing is raised when no one
        /// subscribes.
        /// </summary>
        private void NextTesting(object sender, RoutedEventArgs e)
        {
            NextTestingClick?.Invoke(this, EventArgs.Empty);
        }

        private void ResetTesting(object sender, RoutedEventArgs e)
        {
            ResetTestingClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing when the DataContext is not a ViewModelBase.
        /// </summary>
        private void TopicFinishBackClick(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModelBase)?.BackPage();
        }

        private void TopicNoMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Expects the sender to be a Border whose DataContext is a result item. Any other
            // sender or data yields null, and no event is raised.
            var item = (sender as Border)?.DataContext as TestingTopicResultInfo;
            if (item is not null)
            {
                // TopicNo is treated as one-based, so topic 1 is sent as IntValue 0.
                TopicSelectionChanged?.Invoke(this, new SolnoroBaseEventArgs() { IntValue = item.TopicNo - 1 });
            }

        }

        private void TestingTopicFinishedControlLoaded(object sender, RoutedEventArgs e)
        {
            // Each binding names this control as Source instead of relying on DataContext, which
            // holds the view model. Setting a binding again on a later Loaded replaces the earlier
            // one.
            tbTitle.SetBinding(TextBlock.TextProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(Title)) });
            cpHeader.SetBinding(ContentPresenter.ContentProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(HeaderContent)) });
            cpHeader.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(HeaderContentTemplate)) });
            cpHeader.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(HeaderContentTemplateSelector)) });

            cpBottom.SetBinding(ContentPresenter.ContentProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(BottomContent)) });
            cpBottom.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(BottomContentTemplate)) });
            cpBottom.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(BottomContentTemplateSelector)) });

            cpTopTitleOp.SetBinding(ContentPresenter.ContentProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(TitleOpContent)) });
            cpTopTitleOp.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(TitleOpContentTemplate)) });
            cpTopTitleOp.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(TitleOpContentTemplateSelector)) });

            // Both the header grid and the list follow the same property, so they are always
            // hidden or shown together.
            gdTRTitle.SetBinding(Grid.VisibilityProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(TestResultVisibility)) });
            icResultList.SetBinding(ItemsControl.VisibilityProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(TestResultVisibility)) });
        }
    }
}
