/*
 * Member selection overlay that lists members page by page. BeginRefresh and BeginLoadMore, which
 * the constructor assigns to dr, fetch through DataSynchronize.Instance.SyncMember.GetAndUpdate
 * and apply their results through DispatcherHelper.Invoke, replacing or extending
 * Controller.Members. Refresh stores an optional one-shot callback and queues dr.BeginRefresh for
 * application idle time, and RefreshCompleted runs that callback. Controller.Search filters the
 * next refresh and is cleared after each completed fetch, while searchOfList keeps the filter
 * behind the current list for load-more.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Linq;
using Microsoft.Win32;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using Selvania.Model.Map;
using MelveLor.View.Controls;
using MelveLor.View.Keyboard;
using MelveLor.View.Login;
using MelveLor.ViewModel.Member;
using MelveLor.View.More.Synchronize;

namespace MelveLor.View.Member
{
    /// <summary>
    /// 选择会员
    /// </summary>
    public partial class MemberPicker : UserControl
    {
        /// <summary>
        /// Set by Refresh, then invoked and cleared by RefreshCompleted. A second Refresh before
        /// completion replaces it.
        /// </summary>
        Action<ResultInfo<Tuple<int, bool>>> refreshCallback;
        /// <summary>
        /// The search the listed members were fetched with; load-more pages with it.
        /// </summary>
        string searchOfList;

        public MemberPicker()
        {
            InitializeComponent();

            DataContext = Controller = new MemberPickerController(this);

            Loaded += OnLoaded;
            dr.Refresh = BeginRefresh;
            dr.LoadMore = BeginLoadMore;
            dr.RefreshCompleted = RefreshCompleted;
        }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        public void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        public void Refresh(Action<ResultInfo<Tuple<int, bool>>> callback = null)
        {
            refreshCallback = callback;

            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo
            {
                Name = "选择会员-刷新会员列表",
                Task = (Action)(() =>
                {
                    dr.BeginRefresh();
                })
            });
        }

        public string Search
        {
            get { return Controller.Search; }
            set { Controller.Search = value; }
        }

        public Action<Selvania.Model.Member> Picked { get; set; }

        public MemberPickerController Controller { get; private set; }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes this run on first load only, and it fetches only while the list
            // is still empty.
            Loaded -= OnLoaded;
            if (Controller.Members.Count == 0) dr.BeginRefresh();
        }

        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginRefresh(CancellationToken token)
        {
            ResultInfo<Tuple<int, bool>> result = new ResultInfo<Tuple<int, bool>>();
            List<Selvania.Model.Member> data = new List<Selvania.Model.Member>();
            // Search is read once up front, so the fetch and the searchOfList saved afterwards use
            // the same value even if Controller.Search changes meanwhile.
            string search = Controller.Search;

            // Returned on failure: its first item is false and result carries only the message.
            Tuple<bool, ResultInfo<Tuple<int, bool>>> response = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);

            try
            {
                var r = DataSynchronize.Instance.SyncMember.GetAndUpdate(1, Controller.PageSize, search);
                if (!r.IsSucc)
                {
                    result.Msg = r.Msg;
                    return response;
                }

                data = r.Data.Item2;
                // Item1 is the page's size, and Item2 is true when the page holds as many members
                // as r.Data.Item1 reports. For example, 15 returned against 15 gives (15, true),
                // while 20 returned against 50 gives (20, false).
                result.Data = new Tuple<int, bool>(data.Count, data.Count == r.Data.Item1);
                result.IsSucc = true;

                // The first item reports whether the token was cancelled by the time the fetch
                // returned.
                return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
            }
            finally
            {
                // Runs after success, failure or an exception, handing result and data to the
                // dispatcher.
                DispatcherHelper.Invoke((a, b) =>
                {
                    // A cancelled refresh leaves Search, the list and searchOfList untouched.
                    if (token.IsCancellationRequested) return;

                    // Search is spent by each completed fetch, so later refreshes are unfiltered
                    // unless it is set again; load-more keeps the listed search.
                    Controller.Search = null;

                    if (!a.IsSucc)
                    {
                        TextPrompt.Show(a.Msg);
                        return;
                    }

                    // Only a successful refresh records its search, so load-more keeps paging the
                    // list that is shown.
                    searchOfList = search;
                    Controller.Members = new System.Collections.ObjectModel.ObservableCollection<Selvania.Model.Member>(b);
                }, result, data, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginLoadMore(CancellationToken token)
        {
            ResultInfo<Tuple<int, bool>> result = new ResultInfo<Tuple<int, bool>>();
            List<Selvania.Model.Member> data = new List<Selvania.Model.Member>();

            Tuple<bool, ResultInfo<Tuple<int, bool>>> response = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);

            try
            {
                // Pages continue from Controller.PageIndexOfNext with searchOfList rather than
                // Controller.Search, which a completed fetch has already cleared.
                var r = DataSynchronize.Instance.SyncMember.GetAndUpdate(Controller.PageIndexOfNext, Controller.PageSize, searchOfList);
                if (!r.IsSucc)
                {
                    result.Msg = r.Msg;
                    return response;
                }

                data = r.Data.Item2;
                // Item2 compares the listed count plus this page with r.Data.Item1. For example,
                // 40 listed plus 10 fetched against 50 gives (10, true).
                result.Data = new Tuple<int, bool>(data.Count, Controller.Members.Count + data.Count == r.Data.Item1);
                result.IsSucc = true;

                return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
            }
            finally
            {
                DispatcherHelper.Invoke((a, b) =>
                {
                    if (token.IsCancellationRequested) return;

                    // Load-more also clears Search, so a search set but not yet used by a refresh
                    // is dropped.
                    Controller.Search = null;

                    if (!a.IsSucc)
                    {
                        TextPrompt.Show(a.Msg);
                        return;
                    }

                    // New members are appended to the existing collection, so earlier pages stay
                    // in place.
                    foreach (var item in b) { Controller.Members.Add(item); }
                }, result, data, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        private void RefreshCompleted(ResultInfo<Tuple<int, bool>> result)
        {
            if (refreshCallback != null) refreshCallback(result);
            refreshCallback = null;
        }
    }
}
