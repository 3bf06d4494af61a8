/*
 * Checks whether a dish can still be added to the counter order, and runs a Socket.IO client whose
 * server events refresh the dining-table view and print takeaway, add-dish, return, checkout and
 * guest slips. It also exposes shared product, table-state and payment-method images. CanShopping
 * adds the quantity requested now to the quantity already sitting in the counter's unconfirmed
 * order. It then compares that total with the dish's sold-out quantity or its stock quantity.
 * InitSocket must run before SendSocket has any effect, because the static socket field is null
 * until then. The event handlers fetch order lists from OrderService and pass them to
 * PrintBuilder, directly or through the private Print helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using MelveLor.View.Print;
using Newtonsoft.Json.Linq;
using Quobject.SocketIoClientDotNet.Client;

namespace MelveLor
{
    /// <summary>
    /// Static holder for stock checks, the shared socket connection, order printing and UI images;
    /// every member is static, so all windows share one socket and one set of images.
    /// </summary>
    public static class PublicResources
    {
        /// <summary>
        /// Returns IsSucc true when the requested quantity fits. Otherwise IsSucc stays false, Msg
        /// names the limit, and Data carries the limit itself (sold-out or stock quantity). num is
        /// the amount about to be added, and 0 checks only what is already in the cart.
        /// </summary>
        public static ResultInfo<decimal?> CanShopping(long productId, decimal num = 0)
        {
            // IsSucc starts false, so each early return below that sets only Msg reports failure.
            var data = new ResultInfo<decimal?>();
            // Dishes that DataHelper.CanSoldOut rejects get no limit at all: success is returned
            // with Data left null.
            if (!DataHelper.CanSoldOut(productId))
            {
                data.IsSucc = true;
                return data;
            }
            // The dish is looked up by OnlineId in the cached product list in Global.Setting, not
            // fetched from the server.
            var product = Global.Setting.Products.FirstOrDefault(q => q.OnlineId == productId);
            // count accumulates the total demand: the new quantity plus every unconfirmed quantity
            // of the same dish found in the current counter order.
            var count = num;
            //加上购物车中未确认订单的数量
            if (View.Counter.CounterMain.Instance.Order != null)
            {
                foreach (var item in View.Counter.CounterMain.Instance.Order.Products)
                {
                    // Only lines flagged IsNew are counted; lines without that flag are skipped
                    // and add nothing to the total.
                    if (!item.IsNew) continue;
                    var pro = item.Product;
                    // A direct match adds the line quantity. Only non-matching lines of
                    // ProductType 2 are searched for the dish among their PackageProducts.
                    if (pro.OnlineId == productId)
                    {
                        count += item.QuantityOfBuy;
                    }
                    else if (pro.ProductType == 2)
                    {
                        foreach (var package in item.PackageProducts)
                        {
                            if (package.Product.OnlineId == productId)
                            {
                                // A component's quantity is multiplied by the package line's
                                // quantity. Example: 3 packages that each contain 2 of this dish
                                // add 6. With num 1 and a direct line of 2, count becomes 9.
                                count += package.QuantityOfBuy * item.QuantityOfBuy;
                            }
                        }
                    }
                }
            }
            //判断是否是沽清的菜
            if (product.IsSoldOut)
            {
                // Data is set before the comparison, so the caller receives the limit whether or
                // not the check passes.
                data.Data = product.QuantityOfSoldOut;
                // Fails only when demand exceeds the limit; equal is allowed. With count 9 and
                // QuantityOfSoldOut 8, 8 - 9 < 0 and the message reports 8. With QuantityOfSoldOut
                // 9 the check passes.
                if (product.QuantityOfSoldOut - count < 0)
                {
                    data.Msg = "不能大于沽清数量：" + product.QuantityOfSoldOut;
                    return data;
                }
            }
            else
            {
                // Dishes not marked IsSoldOut are checked against QuantityOfStock instead, with
                // the same rule that equal demand is accepted.
                data.Data = product.QuantityOfStock;
                if (product.QuantityOfStock - count < 0)
                {
                    data.Msg = "不能大于库存数量：" + product.QuantityOfStock;
                    return data;
                }
            }
            // Reached only when the demand fits within whichever limit applied.
            data.IsSucc = true;
            return data;
        }
        /// <summary>
        /// Shared connection created by InitSocket; SendSocket and all event handlers use this one
        /// instance, and it stays null until InitSocket runs.
        /// </summary>
        public static Quobject.SocketIoClientDotNet.Client.Socket socket;

        /// <summary>
        /// All event handlers are attached inside the connect callback, so none exist until the
        /// first connection succeeds. A reconnect fires the callback again but attaches nothing more.
        /// </summary>
        public static void InitSocket()
        {
            //等待连接，若没连接就发消息，对方会接收不到改变
            socket = IO.Socket(Global.SocketUrl);
            // Captured by the connect callback and shared across its invocations for this socket,
            // so the handlers below are attached exactly once even if EVENT_CONNECT fires
            // repeatedly.
            var registered = false;

            socket.On(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT, (e) =>
            {
                // A reconnect returns here, so handlers are not duplicated and a single server
                // event does not trigger repeated printing.
                if (registered) return;
                registered = true;
                // The payload is built once with the user_id current at first connect and reused
                // for every registration emit.
                var obj = new JObject
                {
                    { "user_id", Global.Setting.UserInfo.user_id }
                };
                // When the server sends this event, the client answers on an event name formed
                // from "reg_shop_event" plus the id field of the received data. The data is read
                // dynamically, so a payload without id fails at runtime inside the handler.
                socket.On("common_alluser" , (data) =>
                {
                    socket.Emit("reg_shop_event" + ((dynamic)data).id.ToString(), obj);
                });
                // Any non-null payload just reloads the dining-table view, and only when that view
                // instance exists.
                socket.On("lanralor_refresh_desk_Switch", (data) =>
                {
                    if (data != null)
                    {
                        if (View.Counter.DiningTable.Instance != null)
                        {
                            // The reload is handed to DispatcherHelper.BeginInvoke rather than
                            // called directly from the socket callback.
                            DispatcherHelper.BeginInvoke(() => { View.Counter.DiningTable.Instance.ReLoad(); });
                        }
                    }
                });

                socket.On("common_by_android_refresh_Switch", (data) =>
                {
                    if (data != null)
                    {
                        #region 外卖自动接单

                        // Auto-accept of takeaway orders defaults to enabled when the user has no
                        // stored setting; when it is off, this event does nothing else.
                        var isCateringOnlineIsAutoOrderAndPrint = DataHelper.GetUserConfigIsEnable("CateringOnlineIsAutoOrderAndPrint", "CateringOnlineIsAutoOrderAndPrint", true);
                        if (!isCateringOnlineIsAutoOrderAndPrint) return;


                        // Fetches the pending takeaway print list using the stored token; an empty
                        // or failed result stops before any sound, reload or printing.
                        var listResult = OrderService.GetTakeOutFoodAPIPrintDataByUserId(Global.Setting.Token);
                        if (!listResult.IsSucc || listResult.Data.Count == 0) return;
                        if (View.Counter.DiningTable.Instance != null)
                        {
                            DispatcherHelper.BeginInvoke(() => { View.Counter.DiningTable.Instance.ReLoad(); });
                        }
                        // The new-order sound plays once per event, not once per order.
                        MainWindow.Instance.PlayNewOrderSound();
                        //先打印信息
                        foreach (var item in listResult.Data)
                        {
                            //查询信息
                            ResultInfo<TakeOutFoodOrderInfoAPIModel> info = OrderService.GetTakeOutFoodAPIInfoByOrderId(Global.Setting.Token, item.order_id);
                            // Orders whose detail lookup fails, or whose detail text is empty, are
                            // skipped silently; the rest of the list still prints.
                            if (!info.IsSucc) continue;

                            var ent = info.Data;
                            if (string.IsNullOrEmpty(ent.detail)) { continue; }

                            // All printing for one order runs inside this DispatcherHelper.Invoke
                            // call, one call per order.
                            DispatcherHelper.Invoke(() =>
                            {
                                var remark  = string.Empty;
                                // Maps sv_order_source to a source label appended to the kitchen
                                // title; values outside 0 to 5 leave the label empty.
                                switch (item.sv_order_source)
                                {
                                    case 0:
                                        remark = "店内线下订单";
                                        break;
                                    case 1:
                                        remark = "店内线上订单";
                                        break;
                                    case 2:
                                        remark = "美团";
                                        break;
                                    case 3:
                                        remark = "饿了么";
                                        break;
                                    case 4:
                                        remark = "百度外卖";
                                        break;
                                    case 5:
                                        remark = "口碑外卖";
                                        break;
                                    default:
                                        break;
                                }

                                // One template object is reused for three slips: Title is
                                // overwritten before each PrintBuilder, so each slip carries its
                                // own heading.
                                var printerTemplateData = ent.ToPrinterTemplateData();
                                printerTemplateData.Title = "外卖单";
                                // The takeaway slip prints two copies; the delivery and
                                // kitchen-total slips that follow print with the PrintBuilder
                                // default.
                                new PrintBuilder
                                {
                                    PrinterTemplateData = printerTemplateData,
                                    PrinterTemplateType = PrinterTemplateType.FoodRP80,
                                    Copies = 2
                                }.Print();
                                printerTemplateData.Title = "配送单";
                                new PrintBuilder
                                {
                                    PrinterTemplateData = printerTemplateData,
                                    PrinterTemplateType = PrinterTemplateType.PeiSong
                                }.Print();
                                // Example: serial number 12 with source 2 gives the title
                                // 给后厨(#12美团); with an unknown source it is 给后厨(#12).
                                printerTemplateData.Title = "给后厨(#" + item.everyday_serialnumber + remark + ")";
                                new PrintBuilder
                                {
                                    PrinterTemplateData = printerTemplateData,
                                    PrinterTemplateType = PrinterTemplateType.KitchenAll
                                }.Print();
                            });
                        }

                        #endregion 外卖自动接单
                    }
                });
                // This event fans out to several server queries. The same auto-accept setting
                // decides between only notifying (off) and printing add-dish, return, checkout and
                // takeaway orders (on).
                socket.On("lanralor_Catering_PcOrPhone_Switch", (message) =>
                {
                    if (message != null)
                    {
                        // Same setting key and default as the other handler, read fresh on each
                        // event, so changes take effect without reconnecting.
                        var isAutoOrderPrint = DataHelper.GetUserConfigIsEnable("CateringOnlineIsAutoOrderAndPrint", "CateringOnlineIsAutoOrderAndPrint", true);
                        if (!isAutoOrderPrint)
                        {
                            #region 关闭自动接单
                            // With auto-accept off, the list is fetched with false and nothing is
                            // printed; the sound, reload and log entry only tell staff that orders
                            // are waiting.
                            var listResult = OrderService.GetMobileOrderListPrintByUserId(Global.Setting.Token, false);
                            if (listResult.IsSucc && listResult.Data.Count > 0)
                            {
                                MainWindow.Instance.PlayNewOrderSound();
                                if (View.Counter.DiningTable.Instance != null)
                                {
                                    DispatcherHelper.BeginInvoke(() => { View.Counter.DiningTable.Instance.ReLoad(); });
                                }
                                AppLogger.Info("关闭自动接单，订单数量：" + listResult.Data.Count);
                            }
                            #endregion
                        }
                        else
                        {
                            #region 美餐加餐
                            // Add-dish orders are printed through Print with the suffix (加菜), so
                            // their guest, kitchen and label slips are marked as additions.
                            var listResult = OrderService.GetTakeOutFoodOrderAddListPrintByUserId(Global.Setting.Token, true);
                            if (listResult.IsSucc && listResult.Data.Count > 0)
                            {
                                if (View.Counter.DiningTable.Instance != null)
                                {
                                    DispatcherHelper.BeginInvoke(() => { View.Counter.DiningTable.Instance.ReLoad(); });
                                }
                                Print(listResult.Data, "(加菜)");
                            }
                            #endregion
                            #region 退菜单
                            // Returned dishes print only kitchen slips, one per group from
                            // ToPrinterTemplateDataGroupByPrintId, each sent with ByIp set.
                            var listResult_return = OrderService.GetWithOrderReturnListPrint(Global.Setting.Token, true);
                            if (listResult_return.IsSucc && listResult_return.Data.Count > 0)
                            {
                                // The list goes to DispatcherHelper.Invoke as a state argument and
                                // arrives as list_return, instead of being captured by the
                                // closure.
                                DispatcherHelper.Invoke((list_return) =>
                                {
                                    View.Counter.DiningTable.Instance?.ReLoad();

                                    foreach (var order in list_return)
                                    {
                                        // DishIsPrintedOnce defaults to false and is passed to the
                                        // grouping method, which decides how dishes are split into
                                        // kitchen slips.
                                        List<PrinterTemplateData> printKitchenList_return = order.ToPrinterTemplateDataGroupByPrintId(DataHelper.GetUserConfigIsEnable("DishIsPrintedOnce", "DishIsPrintedOnce", false));
                                        foreach (var item in printKitchenList_return)
                                        {
                                            item.Title = "退菜单";
                                            new PrintBuilder
                                            {
                                                PrinterTemplateData = item,
                                                PrinterTemplateType = PrinterTemplateType.KitchenReturn,
                                                ByIp = true
                                            }.Print();
                                        }
                                    }
                                }, listResult_return.Data);
                            }

                            #endregion
                            // Paid orders waiting for print go through Print with isCashier true,
                            // which prints only the checkout or reverse-checkout receipt.
                            var listResult_jiesuan = OrderService.GetWithOrderPaidWaitingListPrint(Global.Setting.Token);
                            if (listResult_jiesuan.IsSucc && listResult_jiesuan.Data.Count > 0)
                            {
                                if (View.Counter.DiningTable.Instance != null)
                                {
                                    DispatcherHelper.BeginInvoke(() => { View.Counter.DiningTable.Instance.ReLoad(); });
                                }
                                Print(listResult_jiesuan.Data, "", true);
                            }
                            #region 外卖自动接单
                            // Orders fetched here are split below by whether recipient_phone is
                            // filled in. Each order goes down exactly one of the two printing
                            // paths.
                            var listResult_mobile = OrderService.GetMobileOrderListPrintByUserId(Global.Setting.Token, true);
                            if (listResult_mobile.IsSucc && listResult_mobile.Data.Count > 0)
                            {
                                if (View.Counter.DiningTable.Instance != null)
                                {
                                    DispatcherHelper.BeginInvoke(() => { View.Counter.DiningTable.Instance.ReLoad(); });
                                }
                                var data = listResult_mobile.Data;
                                AppLogger.Info("自动接单，订单数量：" + data.Count);
                                // Orders with a recipient phone get the full takeaway set printed
                                // directly here: takeaway slip, delivery slip, kitchen total,
                                // per-printer kitchen slips and labels.
                                var listAutoOrder = data.Where(o => !string.IsNullOrEmpty(o.recipient_phone)).ToList();

                                if (listAutoOrder != null && listAutoOrder.Count > 0)
                                {
                                    MainWindow.Instance.PlayNewOrderSound();
                                    DispatcherHelper.Invoke(() =>
                                    {

                                        foreach (var order in listAutoOrder)
                                        {
                                            //外卖一联单
                                            var printerTemplateData = order.ToPrinterTemplateData(Global.Setting.UserInfo, null);
                                            printerTemplateData.Title = "外卖单";
                                            new PrintBuilder
                                            {
                                                PrinterTemplateData = printerTemplateData,
                                                PrinterTemplateType = PrinterTemplateType.FoodRP80,
                                                Copies = 2
                                            }.Print();
                                            printerTemplateData.Title = "配送单";
                                            new PrintBuilder
                                            {
                                                PrinterTemplateData = printerTemplateData,
                                                PrinterTemplateType = PrinterTemplateType.PeiSong
                                            }.Print();
                                            // Unlike the takeaway branch of the other handler,
                                            // this kitchen total is printed in two copies and has
                                            // no source label in its title.
                                            printerTemplateData.Title = "外卖厨打总单";
                                            new PrintBuilder
                                            {
                                                PrinterTemplateData = printerTemplateData,
                                                PrinterTemplateType = PrinterTemplateType.KitchenAll
                                                ,
                                                Copies = 2
                                            }.Print();
                                            //厨打分单
                                            List<PrinterTemplateData> printerTemplateDataList = order.ToPrinterTemplateDataGroupByPrintId(DataHelper.GetUserConfigIsEnable("DishIsPrintedOnce", "DishIsPrintedOnce", false));
                                            // Per-printer kitchen slips are sent with ByIp set,
                                            // one PrintBuilder per group.
                                            foreach (var item in printerTemplateDataList)
                                            {
                                                item.Title = "厨打分单";
                                                new PrintBuilder
                                                {
                                                    PrinterTemplateData = item,
                                                    PrinterTemplateType = PrinterTemplateType.KitchenRP80,
                                                    ByIp = true
                                                }.Print();
                                            }
                                            //标签
                                            List<KeyValuePair<LabelTemplateData, int>> labelTemplateDataList = order.ToLabelTemplateData(Global.Setting.UserInfo);
                                            // Each label pair prints once as FoodLabel and once as
                                            // DishLabel, both using the pair's Value as the copy
                                            // count.
                                            foreach (KeyValuePair<LabelTemplateData, int> item in labelTemplateDataList)
                                            {
                                                new PrintBuilder
                                                {
                                                    LabelTemplateData = item.Key,
                                                    PrinterTemplateType = PrinterTemplateType.FoodLabel,
                                                    Copies = item.Value
                                                }.Print();
                                                new PrintBuilder
                                                {
                                                    LabelTemplateData = item.Key,
                                                    PrinterTemplateType = PrinterTemplateType.DishLabel,
                                                    Copies = item.Value
                                                }.Print();
                                            }
                                        }
                                    });
                                }
                                // Orders without a recipient phone play a different sound and
                                // print through Print with no suffix, as guest, kitchen and label
                                // slips.
                                var listNotAutoOrder = data.Where(o => string.IsNullOrEmpty(o.recipient_phone)).ToList();

                                if (listNotAutoOrder != null && listNotAutoOrder.Count > 0)
                                {
                                    MainWindow.Instance.PlayJiedanSound();

                                    //宾客单
                                    Print(listNotAutoOrder);
                                }
                            }
                            #endregion
                        }
                    }
                });
            });


        }

        /// <summary>
        /// Emits messKey with the current user_id as payload. It does nothing while socket is null,
        /// i.e. before InitSocket has been called.
        /// </summary>
        public static void SendSocket(string messKey)
        {
            if (socket == null) return;
            // user_id is read at send time, unlike the payload InitSocket builds once at connect.
            var obj = new JObject
            {
                { "user_id", Global.Setting.UserInfo.user_id }
            };
            socket.Emit(messKey, obj);
        }

        /// <summary>
        /// Prints a batch of orders in one DispatcherHelper.Invoke call. add is appended to every
        /// non-checkout title, and isCashier switches every order in the batch to a checkout
        /// receipt.
        /// </summary>
        private static void Print(List<order_list> list, string add = "", bool isCashier = false)
        {
            // A null or empty list returns before any dispatcher work is queued.
            if (list == null || list.Count == 0) return;
            // The arguments travel as a Tuple: Item1 is the list, Item2 the title suffix, Item3
            // the checkout flag.
            DispatcherHelper.Invoke(t =>
            {
                foreach (var order in t.Item1)
                {
                    // Without the checkout flag, each order prints a guest slip, then a kitchen
                    // total on the same template with a retitled heading, then per-printer kitchen
                    // slips, then labels.
                    if (!t.Item3)
                    {
                        //宾客单
                        var printerTemplateData = order.ToPrinterTemplateData(Global.Setting.UserInfo, null);
                        printerTemplateData.Title = "宾客单" + t.Item2;
                        new PrintBuilder
                        {
                            PrinterTemplateData = printerTemplateData,
                            PrinterTemplateType = PrinterTemplateType.Guest
                        }.Print();
                        printerTemplateData.Title = "厨打总单" + t.Item2;
                        new PrintBuilder
                        {
                            PrinterTemplateData = printerTemplateData,
                            PrinterTemplateType = PrinterTemplateType.KitchenAll
                        }.Print();
                        //厨打分单
                        List<PrinterTemplateData> printKitchenList = order.ToPrinterTemplateDataGroupByPrintId(DataHelper.GetUserConfigIsEnable("DishIsPrintedOnce", "DishIsPrintedOnce", false));
                        // Group titles get the same suffix, so with add (加菜) a kitchen slip reads
                        // 厨打分单(加菜).
                        foreach (var item in printKitchenList)
                        {
                            item.Title = "厨打分单" + t.Item2;
                            new PrintBuilder
                            {
                                PrinterTemplateData = item,
                                PrinterTemplateType = PrinterTemplateType.KitchenRP80,
                                ByIp = true
                            }.Print();
                        }
                        //标签
                        List<KeyValuePair<LabelTemplateData, int>> labelTemplateDataList = order.ToLabelTemplateData(Global.Setting.UserInfo);
                        // Label copy counts come from each pair's Value, and every label prints in
                        // both the food and dish layouts.
                        foreach (KeyValuePair<LabelTemplateData, int> item in labelTemplateDataList)
                        {
                            new PrintBuilder
                            {
                                LabelTemplateData = item.Key,
                                PrinterTemplateType = PrinterTemplateType.FoodLabel,
                                Copies = item.Value
                            }.Print();
                            new PrintBuilder
                            {
                                LabelTemplateData = item.Key,
                                PrinterTemplateType = PrinterTemplateType.DishLabel,
                                Copies = item.Value
                            }.Print();
                        }
                    }
                    else
                    {
                        //结账单
                        var printerTemplateData = order.ToPrinterTemplateData(Global.Setting.UserInfo, null);
                        //判断是否反结账
                        printerTemplateData.Title = order.IsAntiSettlement ? "反结账单" : "结账单";
                        // Checkout receipts use the RP80 template, and the title switches to 反结账单
                        // when IsAntiSettlement is set, otherwise 结账单.
                        new PrintBuilder
                        {
                            PrinterTemplateData = printerTemplateData,
                            PrinterTemplateType = PrinterTemplateType.RP80
                        }.Print();
                    }
                }
            }, new Tuple<List<order_list>, string, bool>(list, add, isCashier));
        }


        /// <summary>
        /// 默认图片
        /// </summary>
        public static BitmapImage DefaultImageOfProduct { get; } = new BitmapImage(new Uri("/Res/Image/noimg.png", UriKind.Relative));




        /// <summary>
        /// 沽清图片
        /// </summary>
        public static BitmapImage ImageOfSoldOut { get; } = new BitmapImage(new Uri("/image/Counter/已沽清.png", UriKind.Relative));


        /// <summary>
        /// 已售完的菜
        /// </summary>
        public static BitmapImage ImageOfOutOfStock { get; } = new BitmapImage(new Uri("/image/Counter/已售完.png", UriKind.Relative));



        /// <summary>
        /// 空台小图
        /// </summary>
        public static BitmapImage ImageOfEmptyTable { get; } = new BitmapImage(new Uri("/image/Counter/空台小.png", UriKind.Relative));

        /// <summary>
        /// 开台小图
        /// </summary>
        public static BitmapImage ImageOfTable { get; } = new BitmapImage(new Uri("/image/Counter/开台小.png", UriKind.Relative));


        /// <summary>
        /// 下单小图
        /// </summary>
        public static BitmapImage ImageOfOrder { get; } = new BitmapImage(new Uri("/image/Counter/下单小.png", UriKind.Relative));

        /// <summary>
        /// 预结小图
        /// </summary>
        public static BitmapImage ImageOfPreSettle { get; } = new BitmapImage(new Uri("/image/Counter/预结小.png", UriKind.Relative));

        /// <summary>
        /// 待清桌小图
        /// </summary>
        public static BitmapImage ImageOfPreClear { get; } = new BitmapImage(new Uri("/image/Counter/待清桌xiao.png", UriKind.Relative));


        /// <summary>
        /// 现金
        /// </summary>
        public static BitmapImage ImageOfCash { get; } = new BitmapImage(new Uri("/image/cashier/现金.png", UriKind.Relative));


        /// <summary>
        /// 储值卡
        /// </summary>
        public static BitmapImage ImageOfStatedCard { get; } = new BitmapImage(new Uri("/image/cashier/储值卡.png", UriKind.Relative));

        /// <summary>
        /// 扫码
        /// </summary>
        public static BitmapImage ImageOfScanCode { get; } = new BitmapImage(new Uri("/image/cashier/扫码.png", UriKind.Relative));

        /// <summary>
        /// 微信
        /// </summary>
        public static BitmapImage ImageOfWeChat { get; } = new BitmapImage(new Uri("/image/cashier/微信.png", UriKind.Relative));

        /// <summary>
        /// 支付宝
        /// </summary>
        public static BitmapImage ImageOfAlipay { get; } = new BitmapImage(new Uri("/image/cashier/支付宝.png", UriKind.Relative));

        /// <summary>
        /// 银联卡
        /// </summary>
        public static BitmapImage ImageOfBankCard { get; } = new BitmapImage(new Uri("/image/cashier/银联卡.png", UriKind.Relative));

        /// <summary>
        /// 口碑
        /// </summary>
        public static BitmapImage ImageOfKouBei { get; } = new BitmapImage(new Uri("/image/cashier/口碑.png", UriKind.Relative));


        /// <summary>
        /// 闪惠
        /// </summary>
        public static BitmapImage ImageOfShanHui { get; } = new BitmapImage(new Uri("/image/cashier/闪惠.png", UriKind.Relative));

        /// <summary>
        /// 美团
        /// </summary>
        public static BitmapImage ImageOfMeiTuan { get; } = new BitmapImage(new Uri("/image/cashier/美团.png", UriKind.Relative));

        /// <summary>
        /// 优惠券
        /// </summary>
        public static BitmapImage ImageOfCoupon { get; } = new BitmapImage(new Uri("/image/cashier/优惠券.png", UriKind.Relative));

        /// <summary>
        /// 赊账
        /// </summary>
        public static BitmapImage ImageOfCredit { get; } = new BitmapImage(new Uri("/image/cashier/赊账.png", UriKind.Relative));



    }
}
