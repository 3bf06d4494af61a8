/*
 * Loads a member's SMS records into Controller.RecordsOfSMS through the refresh and load-more
 * delegates handed to dr, with one request of PageSize records per call. BeginRefresh asks for
 * page 1 and replaces the collection, while BeginLoadMore asks for PageIndexOfNext and appends.
 * Both return the cancellation state plus the record count and a finished flag, and both update
 * the collection in a finally block through DispatcherHelper.Invoke. Controller comes from
 * DataContext in OnLoaded, which must run before either delegate.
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
    /// RecordOfMemberSMS.xaml 的交互逻辑
    /// </summary>
    public partial class RecordOfMemberSMS : UserControl
    {
        private ViewModel.Member.MemberInfoController Controller;
        public RecordOfMemberSMS()
        {
            InitializeComponent();
            dr.Refresh = BeginRefresh;
            dr.LoadMore = BeginLoadMore;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // This is handled once, so only the first Loaded binds Controller and triggers the
            // initial refresh.
            Loaded -= OnLoaded;
            Controller = this.DataContext as MemberInfoController;
            dr.BeginRefresh();
        }

        /// <summary>
        /// Each request asks for 100 records, and a reply of exactly 100 is taken to mean more may
        /// follow.
        /// </summary>
        public int PageSize { get; } = 100;
        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginRefresh(CancellationToken token)
        {
            var result = new ResultInfo<Tuple<int, bool>>();
            var failResult = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);
            // When Member is null, the method returns before the try, so no message is shown and
            // Item1 is false.
            if (Controller.Member == null) return failResult;
            var resultData = new List<sms_smslist>();

            try
            {
                var innerResult = SmsService.GetSmsSmsListByMemberId(Global.Setting.Token, Controller.Member.OnlineId, 1,  PageSize); 
                if (!innerResult.IsSucc)
                {
                    result.Msg = innerResult.Msg;
                    return failResult;
                }
                // A null Data is treated as an empty page, which gives a count of 0 and finished
                // true.
                if (innerResult.Data != null) resultData.AddRange(innerResult.Data);
                // Any count other than PageSize counts as finished: a reply of 100 leaves loading
                // open, while 37 or 0 ends it.
                result.Data = new Tuple<int, bool>(resultData.Count, resultData.Count != PageSize);
                result.IsSucc = true;
                return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
            }
            finally
            {
                // This runs on every exit from the try, so a failure message is shown here, and
                // cancelled runs leave the collection untouched.
                DispatcherHelper.Invoke((a, b) =>
                {
                    if (token.IsCancellationRequested) return;
                    if (!a.IsSucc)
                    {
                        View.Controls.TextPrompt.Show(a.Msg);
                    }
                    else Controller.RecordsOfSMS = new ObservableCollection<sms_smslist>(b);
                }, result, resultData);
            }
        }

        /// <summary>
        /// Same contract as BeginRefresh, but the page index comes from the records already shown
        /// and the results are appended.
        /// </summary>
        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginLoadMore(CancellationToken token)
        {
            var result = new ResultInfo<Tuple<int, bool>>();
            var failResult = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);
            if (Controller.Member == null) return failResult;
            var resultData = new List<sms_smslist>();
            try
            {
                var innerResult = SmsService.GetSmsSmsListByMemberId(Global.Setting.Token, Controller.Member.OnlineId, PageIndexOfNext, PageSize); 
                if (!innerResult.IsSucc)
                {
                    result.Msg = innerResult.Msg;
                    return failResult;
                }
                if (innerResult.Data != null) resultData.AddRange(innerResult.Data);
                result.Data = new Tuple<int, bool>(resultData.Count, resultData.Count != PageSize);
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
                            Controller.RecordsOfSMS.Add(item);
                        }
                    }
                }, result, resultData);

            }
        }

        public int PageIndexOfNext
        {
            get
            {
                // With 100 records shown this gives ceil(101 / 100) = 2, and with 200 it gives
                // page 3.
                return (int)Math.Ceiling((double)(Controller.RecordsOfSMS.Count + 1) / PageSize);
            }
        }
    }
}
