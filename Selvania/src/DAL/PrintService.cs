using Selvania.Common;
using Selvania.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Selvania.DAL
{
    /// <summary>
    /// 打印机与打印机关联的商品分类
    /// </summary>
    public static class PrintService
    {
        /// <summary>
        /// 获取打印机
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<CateringKitchenPrinterModel>> GetPrinterModels(string token)
        {
            var result = new ResultInfo<List<CateringKitchenPrinterModel>>();

            try
            {
                var url = "/api/Printer/GetPrinterModels?key=" + token;

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取打印机失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JArray)checkRet.values).ToObject<List<CateringKitchenPrinterModel>>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取打印机期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 获取打印机关联的商品分类
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<PrinterAssociation>> GetPrinterAssociated(string token)
        {
            var result = new ResultInfo<List<PrinterAssociation>>();

            try
            {
                var url = "/api/Printer/GetPrinterAssociated?key=" + token;

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取打印机关联失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JArray)checkRet.values).ToObject<List<PrinterAssociation>>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取打印机关联期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 按商品分类快速设置打印机
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> RapidSetProcut(string token, RapidSetProcutModel model)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/Printer/RapidSetProcut?key=" + token;
            var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(model));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "设置打印机失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 保存打印机的名称、地址、端口与绑定的模板
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> UpdatePrinterModel(string token, CateringKitchenPrinterModel model)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/Printer/UpdatePrinterModel?key=" + token;
            var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(model));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "保存打印机失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }
    }
}
