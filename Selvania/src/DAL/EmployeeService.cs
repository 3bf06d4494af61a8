using Selvania.Common;
using Selvania.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Selvania.DAL
{
    /// <summary>
    /// 员工
    /// </summary>
    public static class EmployeeService
    {
        /// <summary>
        /// 获取店铺的全部员工
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<Employee>> GetEmployeePageList(string token)
        {
            var result = new ResultInfo<List<Employee>>();

            try
            {
                var url = "/api/Employee/GetEmployeePageList?key=" + token;

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取员工列表失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JArray)checkRet.values).ToObject<List<Employee>>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取员工列表期间，应用程序发生错误";
            }

            return result;
        }
    }
}
