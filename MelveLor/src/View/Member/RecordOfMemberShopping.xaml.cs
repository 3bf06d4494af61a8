/*
 * Loads a member's sales orders into Controller.RecordsOfShopping, pairing each order with print
 * data built from it. BeginRefresh requests page 1 and replaces the collection, while
 * BeginLoadMore requests PageIndexOfNext and appends. Orders with no product list are skipped, so
 * paging and the finished flag follow countOfFetched, the raw number of orders returned, not the
 * size of the collection. countOfFetched changes only inside the DispatcherHelper.Invoke lambda,
 * on success and without cancellation, so a failed or cancelled request leaves the next page index
 * unchanged.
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
    /// RecordOfMemberShopping.xaml 的交互逻辑
    /// </summary>
    public partial class RecordOfMemberShopping : UserControl
    {
        private ViewModel.Member.MemberInfoController Controller;
        public RecordOfMemberShopping()
        {
            InitializeComponent();
            dr.Refresh = BeginRefresh;
            dr.LoadMore = BeginLoadMore;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded binds Controller from DataContext and starts the first
            // refresh, and both delegates depend on it.
            Loaded -= OnLoaded;
            Controller = this.DataContext as MemberInfoController;
            dr.BeginRefresh();
        }

        public int PageSize { get; } = 100;
        /// <summary>
        /// Orders the service has returned so far, skipped ones included; paging follows it.
        /// </summary>
        private int countOfFetched;
        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginRefresh(CancellationToken token)
        {
            var result = new ResultInfo<Tuple<int, bool>>();
            var failResult = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);
            if (Controller.Member == null) return failResult;
            var resultData = new List<Tuple<OrderModel, PrinterTemplateData>>();
            // It is declared outside the try so the finally lambda can record it, and it stays 0
            // if the request fails.
            int fetched = 0;

            try
            {
                var innerResult = IntelligentService.GetIntelligentSalesList(Global.Setting.Token,
                    m_SearchMemberid: Controller.Member.OnlineId.ToString(), PageIndex: 1, PageSize: PageSize);
                if (!innerResult.IsSucc)
                {
                    result.Msg = innerResult.Msg;
                    return failResult;
                }
                fetched = innerResult.Data.OrderList.Count;
                foreach (var item in innerResult.Data.OrderList)
                {
                    // Null orders and orders whose prlist is null or empty are dropped here but
                    // are still counted in fetched.
                    if (item == null || item.prlist == null || item.prlist.Count <= 0) continue;
                    var printData = GetPrintData(item);
                    var data = new Tuple<OrderModel, PrinterTemplateData>(item, printData);
                    resultData.Add(data);
                }
                // Item2, the finished flag, is true when the orders returned by this request equal
                // RowCount, compared as decimal.
                result.Data = new Tuple<int, bool>(resultData.Count, fetched == innerResult.Data.RowCount);
                result.IsSucc = true;
                return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
            }
            finally
            {
                // This runs on every exit from the try, and failures show the service message
                // while leaving the collection and countOfFetched as they were.
                DispatcherHelper.Invoke((a, b) =>
                {
                    if (token.IsCancellationRequested) return;
                    if (!a.IsSucc)
                    {
                        View.Controls.TextPrompt.Show(a.Msg);
                    }
                    else
                    {
                        // Refresh resets the running total to the count of this first page,
                        // dropping whatever earlier load-more calls had added.
                        countOfFetched = fetched;
                        Controller.RecordsOfShopping = new ObservableCollection<Tuple<OrderModel, PrinterTemplateData>>(b);
                    }
                }, result, resultData);
            }
        }

        /// <summary>
        /// Same contract as BeginRefresh: Item1 is the cancellation state, or false on failure, and
        /// Item2.Data holds the number of orders kept and the finished flag.
        /// </summary>
        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginLoadMore(CancellationToken token)
        {
            var result = new ResultInfo<Tuple<int, bool>>();
            var failResult = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);
            if (Controller.Member == null) return failResult;
            var resultData = new List<Tuple<OrderModel, PrinterTemplateData>>();
            int fetched = 0;
            try
            {
                var innerResult = IntelligentService.GetIntelligentSalesList(Global.Setting.Token,
                    m_SearchMemberid: Controller.Member.OnlineId.ToString(), PageIndex: PageIndexOfNext, PageSize: PageSize); 
                if (!innerResult.IsSucc)
                {
                    result.Msg = innerResult.Msg;
                    return failResult;
                }
                fetched = innerResult.Data.OrderList.Count;
                foreach (var item in innerResult.Data.OrderList)
                {
                    if (item == null || item.prlist == null || item.prlist.Count <= 0) continue;
                    var printData = GetPrintData(item);
                    var data = new Tuple<OrderModel, PrinterTemplateData>(item, printData);
                    resultData.Add(data);
                }
                // Finished compares the running total with RowCount. Example: with RowCount 150
                // and 100 orders from page 1 (countOfFetched 100), page 2 returns 50, so 100 + 50
                // = 150 and loading ends.
                result.Data = new Tuple<int, bool>(resultData.Count, countOfFetched + fetched == innerResult.Data.RowCount);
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
                        // Adding here, only after the result is accepted, keeps PageIndexOfNext
                        // pointing past the page just appended.
                        countOfFetched += fetched;
                        foreach (var item in b)
                        {
                            Controller.RecordsOfShopping.Add(item);
                        }
                    }
                }, result, resultData);

            }
        }

        /// <summary>
        /// 获取打印时的数据
        /// </summary>
        /// <returns></returns>
        private PrinterTemplateData GetPrintData(OrderModel order)
        {
            // Converts the order using the current user info from Global.Setting, then overwrites
            // the title with a fixed string.
            var data = order.ToPrinterTemplateData(Global.Setting.UserInfo);
            data.Title = "结账单（补）";
            return data;
        }
        public int PageIndexOfNext
        {
            get
            {
                // This counts fetched orders, skipped ones included. With 100 fetched, the next page
                // is ceil(101 / 100) = 2.
                return (int)Math.Ceiling((double)(countOfFetched + 1) / PageSize);
            }
        }
    }
}
