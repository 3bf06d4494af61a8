/*
 * Loads a member's savings records page by page into Controller.RecordsOfIntegral through the two
 * delegates handed to dr. BeginRefresh starts again from page 1 and replaces the collection, while
 * BeginLoadMore continues from PageIndexOfNext and appends to it. One call may fetch several
 * pages, stopping at a short page or at PageSize * PerPageCount records. Each call returns the
 * cancellation state plus the record count and a finished flag, and it updates the collection in a
 * finally block through DispatcherHelper.Invoke. OnLoaded must set Controller before either
 * delegate runs.
 */
using MelveLor.ViewModel.Member;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MelveLor.View.Member
{
    /// <summary>
    /// RecordOfMemberIntegral.xaml 的交互逻辑
    /// </summary>
    public partial class RecordOfMemberIntegral : UserControl
    {
        private ViewModel.Member.MemberInfoController Controller;
        public RecordOfMemberIntegral()
        {
            InitializeComponent();
            dr.Refresh = BeginRefresh;
            dr.LoadMore = BeginLoadMore;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing means only the first Loaded sets Controller and starts a refresh, so
            // later reloads keep the data already shown.
            Loaded -= OnLoaded;
            Controller = this.DataContext as MemberInfoController;
            dr.BeginRefresh();
        }

        /// <summary>
        /// PageSize is both the page size expected from the service and the divisor in
        /// PageIndexOfNext, and PerPageCount sets how many such pages one call may gather.
        /// </summary>
        public int PageSize { get; } = 5;
        public int PerPageCount { get; set; } = 5;
        /// <summary>
        /// Item1 of the returned tuple is the token's state after the loop. It is false on failure
        /// or when Member is null, and true with a null result when cancelled mid-loop. With Member
        /// null the method returns before the try, so the finally block is skipped.
        /// </summary>
        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginRefresh(CancellationToken token)
        {
            var result = new ResultInfo<Tuple<int, bool>>();
            var failResult = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);
            if (Controller.Member == null) return failResult;
            var resultData = new List<intellitop_up>();

            try
            {
                bool hasMore = false;
                int pageIndex = 1;
                do
                {
                    var innerResult = MemberService.GetSavingsList(Global.Setting.Token, Controller.Member.OnlineId, Controller.Member.UserId,pageIndex);
                    if (token.IsCancellationRequested) return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(true, null);
                    if (!innerResult.IsSucc)
                    {
                        result.Msg = innerResult.Msg;
                        return failResult;
                    }
                    pageIndex++;
                    // A full page means more may follow. Example: pages of 5, 5 and 2 stop after
                    // the third with 12 records and finished true, while five full pages stop at
                    // the 25-record cap with finished false.
                    hasMore = innerResult.Data.Count == PageSize;
                    resultData.AddRange(innerResult.Data);
                } while (hasMore && resultData.Count < PageSize * PerPageCount);
                result.Data = new Tuple<int, bool>(resultData.Count, !hasMore);
                result.IsSucc = true;
                return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
            }
            finally
            {
                // This runs on every exit from the try. The lambda ignores cancelled runs and
                // shows the message on failure, so a failing page discards the pages already
                // gathered.
                DispatcherHelper.Invoke((a, b) =>
                {
                    if (token.IsCancellationRequested) return;
                    if (!a.IsSucc)
                    {
                        View.Controls.TextPrompt.Show(a.Msg);
                    }
                    else Controller.RecordsOfIntegral = new ObservableCollection<intellitop_up>(b);
                }, result, resultData);
            }
        }

        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginLoadMore(CancellationToken token)
        {
            var result = new ResultInfo<Tuple<int, bool>>();
            var failResult = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);
            if (Controller.Member == null) return failResult;
            var resultData = new List<intellitop_up>();
            try
            {
                bool hasMore = false;
                // Continues from the page after the records already shown instead of page 1.
                int pageIndex = PageIndexOfNext;
                do
                {
                    var innerResult = MemberService.GetSavingsList(Global.Setting.Token, Controller.Member.OnlineId, Controller.Member.UserId, pageIndex);
                    if (token.IsCancellationRequested) return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(true, null);
                    if (!innerResult.IsSucc)
                    {
                        result.Msg = innerResult.Msg;
                        return failResult;
                    }
                    pageIndex++;
                    hasMore = innerResult.Data.Count == PageSize;
                    resultData.AddRange(innerResult.Data);
                } while (hasMore && resultData.Count < PageSize * PerPageCount);
                result.Data = new Tuple<int, bool>(resultData.Count, !hasMore);
                result.IsSucc = true;
                return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
            }
            finally
            {
                DispatcherHelper.Invoke((a, b) =>
                {
                    if (token.IsCancellationRequested) return;
                    if (!a.IsSucc)
                    {
                        View.Controls.TextPrompt.Show(a.Msg);
                    }
                    else
                    {
                        foreach (var item in b)
                        {
                            Controller.RecordsOfIntegral.Add(item);
                        }
                    }
                }, result, resultData);

            }
        }

        public int PageIndexOfNext
        {
            get
            {
                // Example: with 25 records shown and PageSize 5, this gives ceil(26 / 5) = 6.
                return (int)Math.Ceiling((double)(Controller.RecordsOfIntegral.Count + 1) / PageSize);
            }
        }
    }
}
