using Selvania.Common;
using Selvania.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Selvania.DAL
{
    /// <summary>
    /// 餐台：区域与餐台、清台、换台、并台
    /// </summary>
    public static class CateringService
    {
        /// <summary>
        /// 获取收银的区域与餐台
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<CashierRegionTableInfoModel> GetCashierRegionTableInfo(string token)
        {
            var result = new ResultInfo<CashierRegionTableInfoModel>();

            try
            {
                var url = "/Catering/GetCashierRegionTableInfo?key=" + token;

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取餐台失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JObject)checkRet.values).ToObject<CashierRegionTableInfoModel>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取餐台期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 清台、换台
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> OperateCateringTableByOperateType(string token, OperateCateringTableModel model)
        {
            var result = new ResultInfo<bool>();

            var url = "/Catering/OperateCateringTableByOperateType?key=" + token;
            var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(model));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                // 操作类型的名称即“清台”“换台”
                result.Msg = string.Format("{0}失败{1}", model.OperateType, checkRet.ToErrorMsg());
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 并台：挂单并入目标餐台的挂单
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> AndCateringTable(string token, long withoutListId, int tableId)
        {
            var result = new ResultInfo<bool>();

            var url = "/Catering/AndCateringTable?key={0}&withoutListId={1}&tableId={2}";
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, withoutListId, tableId));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "并台失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }
    }
}
