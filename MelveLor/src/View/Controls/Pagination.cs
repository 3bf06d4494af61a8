/*
 * Templated paging control whose template buttons and number buttons all end by setting PageIndex.
 * Changing Count or PageSize runs Init, which recomputes PageCount, resets to the first page and
 * rebuilds the number buttons. Changing PageIndex runs UpdateView, which sets the enabled flags of
 * the first, last, previous, next and jump buttons and slides the number-button window when the
 * page leaves it. Both run deferred through DispatcherHelper.RunWhenApplicationIdle, and
 * UpdateView triggers Init itself while isInited is false. Changing NumberButtonCount rebuilds the
 * window at once through LoadNumberButtons.
 */
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Controls
{
    [TemplatePart(Name = "Part_FirstPageButton", Type = typeof(Button))]
    [TemplatePart(Name = "Part_LastPageButton", Type = typeof(Button))]
    [TemplatePart(Name = "Part_PrevPageButton", Type = typeof(Button))]
    [TemplatePart(Name = "Part_NextPageButton", Type = typeof(Button))]
    [TemplatePart(Name = "Part_JumpPageButton", Type = typeof(Button))]
    public sealed class Pagination : Control
    {
        /// <summary>
        /// Registered in the static constructor without metadata, so it defaults to Visible like
        /// the other Visibility properties, and the IsEnabled ones default to false until
        /// UpdateView runs.
        /// </summary>
        public static DependencyProperty FirstPageButtonVisiblityProperty;
        public Visibility FirstPageButtonVisiblity
        {
            get { return (Visibility)GetValue(FirstPageButtonVisiblityProperty); }
            set { SetValue(FirstPageButtonVisiblityProperty, value); }
        }
        public static DependencyProperty FirstPageButtonIsEnabledProperty;
        public bool FirstPageButtonIsEnabled
        {
            get { return (bool)GetValue(FirstPageButtonIsEnabledProperty); }
            set { SetValue(FirstPageButtonIsEnabledProperty, value); }
        }
        public static DependencyProperty LastPageButtonVisiblityProperty;
        public Visibility LastPageButtonVisiblity
        {
            get { return (Visibility)GetValue(LastPageButtonVisiblityProperty); }
            set { SetValue(LastPageButtonVisiblityProperty, value); }
        }
        public static DependencyProperty LastPageButtonIsEnabledProperty;
        public bool LastPageButtonIsEnabled
        {
            get { return (bool)GetValue(LastPageButtonIsEnabledProperty); }
            set { SetValue(LastPageButtonIsEnabledProperty, value); }
        }
        public static DependencyProperty PrevPageButtonVisiblityProperty;
        public Visibility PrevPageButtonVisiblity
        {
            get { return (Visibility)GetValue(PrevPageButtonVisiblityProperty); }
            set { SetValue(PrevPageButtonVisiblityProperty, value); }
        }
        public static DependencyProperty PrevPageButtonIsEnabledProperty;
        public bool PrevPageButtonIsEnabled
        {
            get { return (bool)GetValue(PrevPageButtonIsEnabledProperty); }
            set { SetValue(PrevPageButtonIsEnabledProperty, value); }
        }
        public static DependencyProperty NextPageButtonVisiblityProperty;
        public Visibility NextPageButtonVisiblity
        {
            get { return (Visibility)GetValue(NextPageButtonVisiblityProperty); }
            set { SetValue(NextPageButtonVisiblityProperty, value); }
        }
        public static DependencyProperty NextPageButtonIsEnabledProperty;
        public bool NextPageButtonIsEnabled
        {
            get { return (bool)GetValue(NextPageButtonIsEnabledProperty); }
            set { SetValue(NextPageButtonIsEnabledProperty, value); }
        }
        /// <summary>
        /// Size of the number-button window, 5 by default; a change rebuilds the window
        /// immediately, not on idle.
        /// </summary>
        public static DependencyProperty NumberButtonCountProperty = DependencyProperty.Register("NumberButtonCount", typeof(int), typeof(Pagination), new PropertyMetadata(5, new PropertyChangedCallback(OnNumberButtonCountChanged)));
        public int NumberButtonCount
        {
            get { return (int)GetValue(NumberButtonCountProperty); }
            set { SetValue(NumberButtonCountProperty, value); }
        }
        private static void OnNumberButtonCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pagination p = d as Pagination;
            p.LoadNumberButtons();
        }


        /// <summary>
        /// Current window of number buttons, replaced by a new list whenever the window moves,
        /// while UpdateView only flips IsChecked on the existing items; null until Init or
        /// LoadNumberButtons first runs.
        /// </summary>
        public static DependencyProperty NumberButtonsProperty;
        public List<PageNumberButtonInfo> NumberButtons
        {
            get { return (List<PageNumberButtonInfo>)GetValue(NumberButtonsProperty); }
            set { SetValue(NumberButtonsProperty, value); }
        }
        public static DependencyProperty JumpPageButtonVisiblityProperty;
        public Visibility JumpPageButtonVisiblity
        {
            get { return (Visibility)GetValue(JumpPageButtonVisiblityProperty); }
            set { SetValue(JumpPageButtonVisiblityProperty, value); }
        }
        public static DependencyProperty JumpPageButtonIsEnabledProperty;
        public bool JumpPageButtonIsEnabled
        {
            get { return (bool)GetValue(JumpPageButtonIsEnabledProperty); }
            set { SetValue(JumpPageButtonIsEnabledProperty, value); }
        }
        public static DependencyProperty JumpPageIndexProperty = DependencyProperty.Register("JumpPageIndex", typeof(int), typeof(Pagination), new PropertyMetadata(1, new PropertyChangedCallback(OnJumpPageIndexChanged)));
        public int JumpPageIndex
        {
            get { return (int)GetValue(JumpPageIndexProperty); }
            set { SetValue(JumpPageIndexProperty, value); }
        }
        /// <summary>
        /// Re-evaluates only the jump button so typing a target enables it without a page change,
        /// using the same range rule as UpdateView: with PageCount 8 and PageIndex 3, targets 1, 2
        /// and 4 to 8 enable it, while 0, 3 and 9 do not.
        /// </summary>
        private static void OnJumpPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pagination p = d as Pagination;
            var newinx = (int)e.NewValue;
            p.JumpPageButtonIsEnabled = newinx > 0 && newinx <= p.PageCount && newinx != p.PageIndex;
        }
        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(int), typeof(Pagination), new PropertyMetadata(1, new PropertyChangedCallback(OnPaceSizeChanged)));
        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }
        /// <summary>
        /// Page size and item count both go through Init, which resets the view to page 1.
        /// </summary>
        private static void OnPaceSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pagination p = d as Pagination;
            p.Init();
        }
        /// <summary>
        /// Derived by Init from Count and PageSize; it has no change callback, so setting it
        /// directly refreshes none of the buttons.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty = DependencyProperty.Register("PageCount", typeof(int), typeof(Pagination), new PropertyMetadata(1));
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(int), typeof(Pagination), new PropertyMetadata(new PropertyChangedCallback(OnCountChanged)));
        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }
        private static void OnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pagination p = d as Pagination;
            p.Init();
        }

        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register("PageIndex", typeof(int), typeof(Pagination), new PropertyMetadata(1, new PropertyChangedCallback(OnPageIndexChanged)));
        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }
        /// <summary>
        /// Every path that moves the page, including the number buttons, lands here; setting an
        /// equal value raises no callback, so nothing refreshes.
        /// </summary>
        private static void OnPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Pagination p = d as Pagination;
            p.UpdateView();
        }

        static Pagination()
        {
            FirstPageButtonVisiblityProperty = DependencyProperty.Register("FirstPageButtonVisiblity", typeof(Visibility), typeof(Pagination));
            FirstPageButtonIsEnabledProperty = DependencyProperty.Register("FirstPageButtonIsEnabled", typeof(bool), typeof(Pagination));
            LastPageButtonVisiblityProperty = DependencyProperty.Register("LastPageButtonVisiblity", typeof(Visibility), typeof(Pagination));
            LastPageButtonIsEnabledProperty = DependencyProperty.Register("LastPageButtonIsEnabled", typeof(bool), typeof(Pagination));
            PrevPageButtonVisiblityProperty = DependencyProperty.Register("PrevPageButtonVisiblity", typeof(Visibility), typeof(Pagination));
            PrevPageButtonIsEnabledProperty = DependencyProperty.Register("PrevPageButtonIsEnabled", typeof(bool), typeof(Pagination));
            NextPageButtonVisiblityProperty = DependencyProperty.Register("NextPageButtonVisiblity", typeof(Visibility), typeof(Pagination));
            NextPageButtonIsEnabledProperty = DependencyProperty.Register("NextPageButtonIsEnabled", typeof(bool), typeof(Pagination));
            NumberButtonsProperty = DependencyProperty.Register("NumberButtons", typeof(List<PageNumberButtonInfo>), typeof(Pagination));
            JumpPageButtonVisiblityProperty = DependencyProperty.Register("JumpPageButtonVisiblity", typeof(Visibility), typeof(Pagination));
            JumpPageButtonIsEnabledProperty = DependencyProperty.Register("JumpPageButtonIsEnabled", typeof(bool), typeof(Pagination));

            // Makes the control look up its default style keyed by the Pagination type in the
            // theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pagination), new FrameworkPropertyMetadata(typeof(Pagination)));
        }

        /// <summary>
        /// Hooks the five named template buttons; any part the template omits is skipped, leaving
        /// that navigation unavailable.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Button FirstPageButton = Template.FindName("Part_FirstPageButton", this) as Button;
            Button LastPageButton = Template.FindName("Part_LastPageButton", this) as Button;
            Button PrevPageButton = Template.FindName("Part_PrevPageButton", this) as Button;
            Button NextPageButton = Template.FindName("Part_NextPageButton", this) as Button;
            Button JumpPageButton = Template.FindName("Part_JumpPageButton", this) as Button;
            if (FirstPageButton != null) FirstPageButton.Click += FistPage;
            if (LastPageButton != null) LastPageButton.Click += LastPage;
            if (PrevPageButton != null) PrevPageButton.Click += PrevPage;
            if (NextPageButton != null) NextPageButton.Click += NextPage;
            if (JumpPageButton != null) JumpPageButton.Click += JumpPage;
        }

        private bool isInited;
        /// <summary>
        /// Ensures a first Init even if Count and PageSize are never set; isInited only turns true
        /// when the deferred Init task runs, so one may already be queued.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (!isInited) Init();
        }
        private void FistPage(object sender, RoutedEventArgs e)
        {
            this.PageIndex = 1;
        }
        private void LastPage(object sender, RoutedEventArgs e)
        {
            this.PageIndex = this.PageCount;
        }
        private void PrevPage(object sender, RoutedEventArgs e)
        {
            // Stays at or above 1 only because UpdateView disables the previous button on page 1;
            // the next button is likewise disabled on the last page.
            this.PageIndex--;
        }
        private void NextPage(object sender, RoutedEventArgs e)
        {
            this.PageIndex++;
        }
        private void JumpPage(object sender, RoutedEventArgs e)
        {
            this.PageIndex = JumpPageIndex;
        }
        /// <summary>
        /// Set as the Checked delegate of every PageNumberButtonInfo created in Init and
        /// LoadNumberButtons.
        /// </summary>
        private void NumberButtonChecked(PageNumberButtonInfo btn)
        {
            this.PageIndex = btn.PageIndex;
        }

        /// <summary>
        /// Runs on application idle, reading Count, PageSize and NumberButtonCount as they are at
        /// that time.
        /// </summary>
        private void Init()
        {
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo()
            {
                Name = "初始化分页" + this.GetHashCode(),
                Task = new Action(() =>
                {
                    // Rounds up so a partial last page counts: Count 23 with PageSize 10 gives
                    // 2.3, so PageCount is 3. Count 0 gives PageCount 0 and PageIndex 0.
                    PageCount = (int)Math.Ceiling((double)Count / PageSize);
                    PageIndex = PageCount == 0 ? 0 : 1;
                    var numbers = new List<PageNumberButtonInfo>();
                    // Always starts the window at pages 1 to NumberButtonCount with the first one
                    // checked. Pages past PageCount stay disabled, so with PageCount 3 and five
                    // buttons, 4 and 5 are greyed out.
                    for (int i = 0; i < NumberButtonCount; i++)
                    {
                        numbers.Add(new PageNumberButtonInfo()
                        {
                            PageIndex = i + 1,
                            IsChecked = i == 0,
                            IsEnabled = i < PageCount,
                            Checked = NumberButtonChecked
                        });
                    }
                    this.NumberButtons = numbers;
                    isInited = true;
                    // Called explicitly because PageIndex is often already 1, in which case
                    // setting it raised no callback and the other button states would stay stale.
                    UpdateView();
                })
            });

        }
        private void UpdateView()
        {
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo()
            {
                Name = "更新分页视图" + this.GetHashCode(),
                Task = new Action(() =>
                {
                    if (!isInited) Init();
                    FirstPageButtonIsEnabled = PageIndex > 1;
                    // On the last page both last and next are disabled. With PageCount 0,
                    // PageIndex is 0 too, so every navigation button ends up disabled.
                    LastPageButtonIsEnabled = !(PageIndex == PageCount);
                    PrevPageButtonIsEnabled = PageIndex > 1;
                    NextPageButtonIsEnabled = PageIndex < PageCount;
                    JumpPageButtonIsEnabled = JumpPageIndex > 0 && JumpPageIndex <= PageCount && JumpPageIndex != PageIndex;
                    if (NumberButtonCount > 0)
                    {
                        // NumberButtons can still be null when Init has just been queued above and
                        // has not yet run.
                        if (NumberButtons == null) return;
                        foreach (var item in NumberButtons)
                        {
                            item.IsChecked = item.PageIndex == PageIndex;
                        }
                        var min = NumberButtons.Min(q => q.PageIndex);
                        var max = NumberButtons.Max(q => q.PageIndex);
                        // With one or two buttons there is no middle, so the window moves only
                        // once PageIndex falls outside it.
                        if (NumberButtonCount <= 2)
                        {
                            if (PageIndex < min || PageIndex > max)
                                LoadNumberButtons();
                        }
                        else
                        {
                            // Reloads unless PageIndex is strictly inside the window or is page 1
                            // at its left edge, and also whenever it sits on the last page at the
                            // right edge. With five buttons showing 1 to 5 and ten pages, going to
                            // 3 keeps the window, while going to 5 recentres it to 3 to 7.
                            if (!((PageIndex > min && PageIndex < max) || (PageIndex == min && PageIndex == 1)) ||
                                (PageIndex == max && PageIndex == PageCount))
                                LoadNumberButtons();
                        }
                    }
                })
            });


        }

        private void LoadNumberButtons()
        {
            var numbers = new List<PageNumberButtonInfo>();
            // Centres PageIndex using integer half-width, clamped at page 1: PageIndex 5 with five
            // buttons gives start 3 and end 7.
            int start = Math.Max(1, PageIndex - NumberButtonCount / 2);
            int end = start + NumberButtonCount - 1;
            // Past the end, the window is shifted to finish at the last page, so PageIndex 10 of
            // 10 gives 6 to 10. When there are fewer pages than buttons, it keeps
            // NumberButtonCount entries from 1, with the extra ones disabled below.
            if (end > PageCount)
            {
                end = Math.Max(PageCount, NumberButtonCount);
                start = Math.Max(1, PageCount - NumberButtonCount + 1);
            }

            for (int i = start; i <= end; i++)
            {
                numbers.Add(new PageNumberButtonInfo()
                {
                    PageIndex = i,
                    IsChecked = i == PageIndex,
                    IsEnabled = i <= PageCount,
                    Checked = NumberButtonChecked
                });
            }
            NumberButtons = numbers;
        }
    }
}
