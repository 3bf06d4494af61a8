using Selvania.Common;
using Selvania.Model;
using Selvania.Model.Map;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace Selvania.DAL
{
    /// <summary>
    /// This is a stateless wrapper over the back-office API. Every call creates its own HttpHelper
    /// and sends the token as the key query parameter. Each call returns a ResultInfo with IsSucc
    /// false and Msg set on any failure. A failure is checked at two layers: first transport
    /// (ret.IsSucc), then the server's own verdict (checkRet.succeed).
    /// </summary>
    public static class OrderService
    {
        /// <summary>
        /// 获取网店外卖的服务列表（指定用户）
        /// </summary>
        /// <param name="token"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static ResultInfo<Tuple<List<without_list>, int>> GetCateringOnlineOrderPageListByUserId(string token, CateringOnlineQueryModel query)
        {
            var result = new ResultInfo<Tuple<List<without_list>, int>>();

            // Any exception from the request or from deserialization is logged and turned into the
            // message below. No exception leaves this method.
            try
            {
                var url = "/api/OnlineOrder/GetCateringOnlineOrderPageListByUserId?key=" + token;

                //请求参数：
                //看query模型
                var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(query));

                // The transport error text is passed through unchanged. ret.Data is only read
                // after this check, because it is not used when the request itself failed.
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed)
                {
                    // The server's own error text is appended to a fixed prefix, so the user sees
                    // both.
                    result.Msg = "获取店内订单失败" + checkRet.ToErrorMsg();
                    return result;
                }

                // On success the server puts the total row count in errmsg, not in values.
                // Convert.ToInt32 turns a null errmsg into 0. Non-numeric text throws
                // FormatException, which the catch below turns into the generic error message.
                var total = Convert.ToInt32(checkRet.errmsg);

                // A values token that is not an array, including null, still counts as success.
                // The result carries an empty list with the total parsed above.
                if (checkRet.values is JArray)
                {
                    var model = ((JToken)checkRet.values).ToObject<List<without_list>>();

                    result.Data = new Tuple<List<without_list>, int>(model, total);
                }
                else
                {
                    result.Data = new Tuple<List<without_list>, int>(new List<without_list>(), total);
                }

                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the user only sees the fixed message
                // below.
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取订单数据期间，程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 获取外卖订单列表（指定用户）
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<Tuple<List<OrderListExtendModel>, int>> GetTakeOutFoodOrderPageListByUserId(string token, QueryTakeOutFoodInfoModel queryModel)
        {
            var result = new ResultInfo<Tuple<List<OrderListExtendModel>, int>>();

            try
            {
                var sb = new StringBuilder();
                sb.Append("/api/TakeOutFood/GetTakeOutPageList?key=" + token);
                // The enum is cast to int so its numeric value is sent. Formatting it directly
                // would send the member name.
                sb.Append("&takeOutFoodType=" + (int)queryModel.TakeOutFoodType);
                sb.Append("&meiTuanStatus=" + queryModel.MeiTuanStatus);
                sb.Append("&pageIndex=" + queryModel.pageIndex);
                sb.Append("&pageSize=" + queryModel.pageSize);
                // Search text and dates come from user input and are escaped. The page numbers are
                // integers and need no escaping.
                sb.Append("&seachStr=" + EscapeQueryValue(queryModel.seachStr));
                sb.Append("&queryDayType=" + queryModel.queryDayType);
                sb.Append("&beginDate=" + EscapeQueryValue(queryModel.beginDate));
                sb.Append("&endDate=" + EscapeQueryValue(queryModel.endDate));

                var url = sb.ToString();

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed)
                {
                    result.Msg = "获取订单失败" + checkRet.ToErrorMsg();
                    return result;
                }

                // As above, the total arrives in errmsg and a non-numeric value ends in the catch.
                var total = Convert.ToInt32(checkRet.errmsg);

                if (checkRet.values is JArray)
                {
                    var model = ((JToken)checkRet.values).ToObject<List<OrderListExtendModel>>();

                    result.Data = new Tuple<List<OrderListExtendModel>, int>(model, total);
                }
                else
                {
                    result.Data = new Tuple<List<OrderListExtendModel>, int>(new List<OrderListExtendModel>(), total);
                }

                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取订单数据期间，程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 查询外卖订单数据
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<TakeOutFoodOrderInfoAPIModel> GetTakeOutFoodAPIInfoByOrderId(string token, long orderId)
        {
            var result = new ResultInfo<TakeOutFoodOrderInfoAPIModel>();

            try
            {
                var url = string.Format("api/TakeOutFood/GetQueryOrderInfoById?key={0}&orderId={1}", token, orderId);
                var ret = new HttpHelper().HttpGet<CheckResult>(url);

                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;

                // Both a failed response and a null payload show the user the same message, that
                // the platform has deleted the order. No other cause is reported from this branch.
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "外卖平台已经把该订单删除";
                    return result;
                }

                // The cast requires values to be a JSON object. An array or a plain value throws
                // InvalidCastException, which ends in the catch with the generic error message.
                result.Data = ((JObject)checkRet.values).ToObject<TakeOutFoodOrderInfoAPIModel>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "读取外卖详情信息期间，程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 根据网店订单ID处理该订单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> HandleCateringOrderDeliverGoodsByOrderId(string token, long orderId, int operateType = 0)
        {
            // This method has no try/catch. An exception thrown by HttpHelper or while reading the
            // response reaches the caller instead of being turned into Msg. The same holds for
            // every method here that is written without one.
            var result = new ResultInfo<bool>();
            // Only numeric values fill this URL, so none of them are escaped.
            var url = "/api/OnlineOrder/HandleCateringOrderDeliverGoodsByOrderId?key={0}&orderId={1}&operateType={2}";

            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, orderId, operateType));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 接单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> ConfirmOrderByOrderId(string token, EnumTakeOutFoodConfig dataType, string orderId)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/ConfirmOrderByOrderId?orderId={0}&dataType={1}&key={2}";
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, EscapeQueryValue(orderId), dataType, token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 拒单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> CancelOrderByOrderId(string token, EnumTakeOutFoodConfig dataType, string orderId, string reasonCode, string remark)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/CancelOrderByOrderId?orderId={0}&reasonCode={1}&dataType={2}&remark={3}&key={4}";

            // The reason code and remark are free text and are escaped along with the order id.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, EscapeQueryValue(orderId), EscapeQueryValue(reasonCode), dataType, EscapeQueryValue(remark), token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 修改美团配送订单 小费配置
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> UpdateZbDispatchTipByOrderId(string token, long orderId, decimal tipAmount)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/UpdateZbDispatchTipByOrderId?orderId={0}&tipAmount={1}&key={2}";
            // The decimal is formatted by string.Format with the current thread culture. The
            // decimal separator the server receives therefore follows that culture.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, orderId, tipAmount, token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 同意退单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> AgreeRefundByOrderId(string token, EnumTakeOutFoodConfig dataType, string orderId, string reason)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/AgreeRefundByOrderId?dataType={0}&orderId={1}&reason={2}&key={3}";

            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, dataType, EscapeQueryValue(orderId), EscapeQueryValue(reason), token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 拒绝退单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> RejectRefundByOrderId(string token, EnumTakeOutFoodConfig dataType, string orderId, string reason)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/RejectRefundByOrderId?dataType={0}&orderId={1}&reason={2}&key={3}";

            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, dataType, EscapeQueryValue(orderId), EscapeQueryValue(reason), token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }


        /// <summary>
        /// 饿了么呼叫配送
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> EleMeCallDelivery(string token, string orderId, int fee)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/EleMeCallDelivery?orderId={0}&fee={1}&key={2}";

            // fee is an int and is sent as plain digits.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, EscapeQueryValue(orderId), fee, token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 美团外卖创建配送单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> PrepareZbDispatchByOrderId(string token, long orderId, decimal shippingFee,decimal tipAmount)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/PrepareZbDispatchByOrderId?orderId={0}&tipAmount={1}&shippingFee={2}&key={3}";

            // The arguments follow the placeholder order, with tipAmount at {1} and shippingFee at
            // {2}. That is the reverse of the parameter order, so swapping them here would swap
            // the two amounts on the server.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, orderId, tipAmount, shippingFee, token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }


        /// <summary>
        /// 美团外卖发生跑腿配送
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> DispatchShipByOrderId(string token, long orderId)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/DispatchShipByOrderId?orderId={0}&key={1}";
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, orderId, token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 外卖开始配送订单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> DeliveringOrderByOrderId(string token, string orderId,string courierName,string courierPhone, EnumTakeOutFoodConfig dataType = EnumTakeOutFoodConfig.Meituan)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/DeliveringOrderByOrderId?orderId={0}&courierName={1}&dataType={2}&courierPhone={3}&key={4}";
            // The courier name and phone are escaped because they may contain spaces or non-ASCII
            // text.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, EscapeQueryValue(orderId), EscapeQueryValue(courierName), dataType, EscapeQueryValue(courierPhone), token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 美团取消配送订单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> CancelDispatchByOrderId(string token, string orderId, EnumTakeOutFoodConfig dataType = EnumTakeOutFoodConfig.Meituan)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/TakeOutFood/CancelDispatchByOrderId?orderId={0}&dataType={1}&key={2}";
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, EscapeQueryValue(orderId), dataType, token));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public static ResultInfo<order_list> GetOrderListByOrderId(string token, string orderId)
        {
            var result = new ResultInfo<order_list>();

            try
            {
                var url = "/Order/GetOrderListByOrderId?key={0}&order_id={1}";

                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, EscapeQueryValue(orderId)));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                // A null payload is reported as a failure, even when succeed is true.
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "查询订单信息失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JObject)checkRet.values).ToObject<order_list>();
                result.IsSucc = true;

                return result;

            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "查询订单信息期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 获取挂单列表
        /// </summary>
        /// <param name="PageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public static ResultInfo<Tuple<int, List<without_list>>> GetWithoutList(string token, bool isAntiSettlement, int PageSize, int pageIndex, int tableId = 0, int selectType = -1)
        {
            var result = new ResultInfo<Tuple<int, List<without_list>>>();

            try
            {

                // isAntiSettlement is a bool, so it is formatted as "True" or "False" in the URL.
                var url = "/Order/GetguandanTwo?key={0}&isAntiSettlement={1}&tableId={2}&pageSize={3}&page={4}&selectType={5}";
                //selectType：0：全部，1：挂单
                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, isAntiSettlement, tableId, PageSize, pageIndex, selectType));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                // A null payload is reported as a failure, even when succeed is true.
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取挂单列表失败" + checkRet.ToErrorMsg();
                    return result;
                }

                // values must be an object holding Total and DataList. Any property missing from
                // the payload stays at its default in the model, so DataList can come back null.
                var lstModel = ((JObject)checkRet.values).ToObject<CommonResultModel<without_list>>();

                result.Data = new Tuple<int, List<without_list>>(lstModel.Total, lstModel.DataList);
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取挂单列表期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 根据台桌获取挂单信息
        /// </summary>
        /// <param name="tableId"></param>
        /// <returns></returns>
        public static ResultInfo<without_list> GetGuandanmModelByTableId(string token, int tableId, long withoutListId, int queryType = 0)
        {
            var result = new ResultInfo<without_list>();

            try
            {
                var url = "/Order/GetGuandanmModelByTableId?key={0}&tableId={1}&withoutListId={2}&queryType={3}";

                // The numbers are converted to text before formatting, which gives the same result
                // as passing them directly.
                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, tableId.ToString(), withoutListId.ToString(), queryType.ToString()));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取挂单失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JObject)checkRet.values).ToObject<without_list>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取挂单期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 接单、拒单
        /// </summary>
        /// <param name="withOutOrderId"></param>
        /// <param name="operateType">0：接单，1拒单</param>
        /// <returns></returns>
        public static ResultInfo<bool> OperateCateringMobileOrderByWithOutOrderId(string token, long withOutOrderId, int operateType)
        {
            var result = new ResultInfo<bool>();

            var url = "/Catering/OperateCateringMobileOrder?key={0}&withOutOrderId={1}&operateType={2}";
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, withOutOrderId, operateType));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                // Only operateType 0 is worded as accepting the order. Every other value is
                // reported as a refusal.
                result.Msg = string.Format("{0}失败{1}", operateType == 0 ? "接单" : "拒单", checkRet.ToErrorMsg());
                return result;
            }

            // Here Data is set to true together with IsSucc. Methods such as ConfirmOrderByOrderId
            // leave Data at false even on success, so callers should test IsSucc rather than Data.
            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 整单删除订单（只能删除挂单）
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public static ResultInfo<bool> DeleteWithOrderListById(string token, long orderId)
        {
            var result = new ResultInfo<bool>();

            var url = "/Order/DeleteWithOrderList?key={0}&withListId={1}";
            // The orderId parameter is sent to the server as withListId.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, orderId));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "删除失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 根据台位编号获取所有该台位的挂单列表
        /// </summary>
        /// <param name="tableId">台位编号</param>
        /// <returns>返回该台位的挂单列表</returns>
        public static ResultInfo<List<without_list>> GetWithoutListByTableId(string token, int tableId)
        {
            var result = new ResultInfo<List<without_list>>();
            var url = "/Catering/GetWithoutListByTableId?key={0}&tableId={1}";

            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, tableId.ToString()));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "读取订单失败" + checkRet.ToErrorMsg();
                return result;
            }

            // A payload that is not an array is treated as success with an empty list.
            if (checkRet.values is JArray)
                result.Data = ((JToken)checkRet.values).ToObject<List<without_list>>();
            else
                result.Data = new List<without_list> { };

            result.IsSucc = true;

            return result;
        }

        /// <summary>
        /// 换台操作:内部解决逻辑换台，菜品统一算在主台 ,外卖、会员结账换台可能会因为解决逻辑问题导致小票上打印菜品不齐，请务必告知服务员。
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="tableIdOfSource"></param>
        /// <param name="tableIdOfTarget"></param>
        /// <returns></returns>
        public static ResultInfo<bool> FightTableChangeToNewTable(string token, long orderId, int tableIdOfSource, int tableIdOfTarget)
        {
            var result = new ResultInfo<bool>();

            var url = "/Catering/FightTableChangeToNewTable?key={0}&mainTableId={1}&orderListId={2}&newTableId={3}";
            // The source table goes out as mainTableId and the order as orderListId. The arguments
            // follow the placeholder order, not the method's parameter order.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, tableIdOfSource.ToString(), orderId.ToString(), tableIdOfTarget.ToString()));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "换台失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 根据字段名设置表某行数据（根据字段）
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="setRow"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static ResultInfo<bool> UpdateTableRowByRowName(string token, string tableName, string setRow, string where)
        {
            var result = new ResultInfo<bool>();

            var url = "/Order/UpdateTableRowByRowName?key={0}&tableName={1}&setRow={2}&where={3}";
            // Table name, set clause and condition are each escaped and passed to the server as
            // given. Nothing here checks their content.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, EscapeQueryValue(tableName), EscapeQueryValue(setRow), EscapeQueryValue(where)));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "操作失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 挂单删除商品
        /// </summary>
        /// <param name="orderProductId"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static ResultInfo<bool> SubtractWithOrderFoodNumber(string token, long orderProductId, decimal num)
        {
            var result = new ResultInfo<bool>();

            var url = "/Catering/SubtractWithOrderFoodNumber?key={0}&orderProductId={1}&num={2}";

            // num is a decimal and is formatted with the current thread culture.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, orderProductId, num));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "删除挂单商品失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 退菜
        /// </summary>
        /// <param name="orderProductId"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static ResultInfo<bool> SubtractWithOrderFoodNumberWithCatering(string token, long orderProductId, decimal num)
        {
            var result = new ResultInfo<bool>();

            var url = "/Catering/SubtractWithOrderFoodNumberWithCatering?key={0}&orderProductId={1}&num={2}";
            // This is the same call shape as SubtractWithOrderFoodNumber, but it targets the
            // catering endpoint. The failure prefix is the same as for removing a held-order item.
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, orderProductId, num));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "删除挂单商品失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 取消退菜
        /// </summary>
        /// <param name="orderProductId"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static ResultInfo<bool> CancelSubtractWithOrderFoodNumberWithCatering(string token, long orderProductId, decimal num)
        {
            var result = new ResultInfo<bool>();

            var url = "/Catering/CancelSubtractWithOrderFoodNumberWithCatering?key={0}&orderProductId={1}&num={2}";
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, orderProductId, num));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "取消退菜失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 挂单退货
        /// </summary>
        /// <param name="sv_without_list_id"></param>
        /// <returns></returns>
        public static ResultInfo<bool> CancelWithOrderWithTable(string token, long sv_without_list_id, bool isCatering)
        {
            var result = new ResultInfo<bool>();

            var url = string.Empty;
            // Both endpoints take the same two parameters, and only the path depends on
            // isCatering.
            if (isCatering)
                url = "/Catering/CancelWithOrderWithTableWithCatering?key={0}&sv_without_list_id={1}";
            else
                url = "/Catering/CancelWithOrderWithTable?key={0}&sv_without_list_id={1}";

            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, sv_without_list_id));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "整单退货失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 读取外卖APIPrint数据
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static ResultInfo<List<OrderListExtendModel>> GetTakeOutFoodAPIPrintDataByUserId(string token)
        {
            var result = new ResultInfo<List<OrderListExtendModel>>();
            try
            {
                var url = "api/TakeOutFood/GetTakeOutFoodOrderListPrint?key=" + token;

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                // A null payload ends here with a failure message, so it is never returned as an
                // empty list.
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "读取外卖待打印的数据失败" + checkRet.ToErrorMsg();
                    return result;
                }

                // A values token that is not an array makes this cast throw InvalidCastException.
                // The catch then reports the generic read error instead of an empty list.
                JArray jArray = (JArray)checkRet.values;
                if (jArray == null)
                    result.Data = new List<OrderListExtendModel>();
                else
                    result.Data = jArray.ToObject<List<OrderListExtendModel>>();

                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "读取外卖待打印的数据期间，应用程序发生异常！";
            }

            return result;
        }

        /// <summary>
        /// 读取手机已支付待打印的订单信息
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<order_list>> GetMobileOrderListPrintByUserId(string token, bool sign = true)
        {
            var result = new ResultInfo<List<order_list>>();
            try
            {
                // sign is a bool and is sent as "True" or "False".
                var url = string.Format("api/TakeOutFood/GetMobileOrderListPrintByUserId?key={0}&sign={1}", token, sign);


                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "读取手机已支付待打印的订单信息失败" + checkRet.ToErrorMsg();
                    return result;
                }

                JArray jArray = (JArray)checkRet.values;
                if (jArray == null)
                    result.Data = new List<order_list>();
                else
                    result.Data = jArray.ToObject<List<order_list>>();

                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "读取手机已支付待打印的订单信息期间，应用程序发生异常！";
            }

            return result;
        }


        /// <summary>
        /// 读取加菜打印订单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<order_list>> GetTakeOutFoodOrderAddListPrintByUserId(string token, bool needprint)
        {
            var result = new ResultInfo<List<order_list>>();
            try
            {
                // needprint is a bool and is sent as "True" or "False".
                var url = string.Format("api/TakeOutFood/GetWithOrderAddListPrint?key={0}&needprint={1}", token, needprint);

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "读取待打印的加菜数据列表失败" + checkRet.ToErrorMsg();
                    return result;
                }

                JArray jArray = (JArray)checkRet.values;
                if (jArray == null)
                    result.Data = new List<order_list>();
                else
                    result.Data = jArray.ToObject<List<order_list>>();

                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "读取待打印的加菜数据列表期间，应用程序发生异常！";
            }

            return result;
        }

        /// <summary>
        /// 读取挂单退菜打印订单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<order_list>> GetWithOrderReturnListPrint(string token, bool needprint)
        {
            var result = new ResultInfo<List<order_list>>();
            try
            {
                // needprint is a bool and is sent as "True" or "False".
                var url = string.Format("api/TakeOutFood/GetWithOrderReturnListPrint?key={0}&needprint={1}", token, needprint);

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "读取挂单退菜待打印数据失败" + checkRet.ToErrorMsg();
                    return result;
                }

                JArray jArray = (JArray)checkRet.values;
                if (jArray == null)
                    result.Data = new List<order_list>();
                else
                    result.Data = jArray.ToObject<List<order_list>>();

                result.IsSucc = true;
                return result;

            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "读取挂单退菜待打印数据期间，应用程序发生异常！";
            }

            return result;
        }

        /// <summary>
        /// 读取指定订单记录
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static ResultInfo<List<order_list>> GetWithOrderPaidWaitingListPrint(string token)
        {
            var result = new ResultInfo<List<order_list>>();

            try
            {
                var url = "api/TakeOutFood/GetWithOrderPaidWaitingListPrint?key=" + token;
                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "读取指定订单记录失败" + checkRet.ToErrorMsg();
                    return result;
                }

                JArray jArray = (JArray)checkRet.values;
                if (jArray == null)
                    result.Data = new List<order_list>();
                else
                    result.Data = jArray.ToObject<List<order_list>>();

                result.IsSucc = true;
                return result;

            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "读取指定订单记录期间，应用程序发生异常！";
            }
            return result;
        }

        #region

        /// <summary>
        /// 标记订单为打印状态
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="productId"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static ResultInfo<bool> SignOrderListPrintStateById(string token, long orderId, long productId = 0, int state = 0)
        {
            var result = new ResultInfo<bool>();

            // With the defaults, orderProductId and type are both sent as 0.
            var url = "Catering/SignOrderListPrintStateById?key={0}&orderId={1}&orderProductId={2}&type={3}";

            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, orderId, productId, state));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "标记订单为打印状态失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        #endregion

        /// <summary>
        /// Every free-text value goes through here before it is put into a URL.
        /// Uri.EscapeDataString percent-encodes characters such as &amp;, =, # and spaces, so a
        /// remark or a search text cannot split into extra query parameters. Non-ASCII text, such
        /// as Chinese reasons, is sent as UTF-8 percent sequences. A null value becomes an empty
        /// string, so the parameter is still sent, with no value.
        /// </summary>
        private static string EscapeQueryValue(object value)
        {
            if (value == null)
                return string.Empty;

            return Uri.EscapeDataString(value.ToString());
        }
    }
}
