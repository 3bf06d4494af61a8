using Selvania.Common;
using Selvania.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Selvania.DAL
{
    /// <summary>
    /// 商品、分类、沽清与下单
    /// </summary>
    public static class ProductService
    {
        /// <summary>
        /// 获取商品列表（分页）
        /// </summary>
        /// <param name="search">自定义查询（以";"进行分隔）</param>
        /// <param name="code">称重条码中的商品编号</param>
        /// <returns>Item1：总数量；Item2：当前页商品</returns>
        public static ResultInfo<Tuple<int, List<Product>>> GetProductList(string token, int pageIndex, int pageSize, long categoryIdOfFirst = -1, long categoryIdOfSecond = -1, string search = null, string code = null)
        {
            var result = new ResultInfo<Tuple<int, List<Product>>>();

            try
            {
                var url = "/api/Product/GetProductList?key={0}&pageIndex={1}&pageSize={2}&categoryIdOfFirst={3}&categoryIdOfSecond={4}&search={5}&code={6}";

                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, pageIndex, pageSize, categoryIdOfFirst, categoryIdOfSecond, Uri.EscapeDataString(search ?? string.Empty), Uri.EscapeDataString(code ?? string.Empty)));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed)
                {
                    result.Msg = "获取商品列表失败" + checkRet.ToErrorMsg();
                    return result;
                }

                // 总数量在 errmsg 中
                var total = Convert.ToInt32(checkRet.errmsg);
                var list = checkRet.values is JArray ? ((JToken)checkRet.values).ToObject<List<Product>>() : new List<Product>();

                result.Data = new Tuple<int, List<Product>>(total, list);
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取商品列表期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 获取沽清商品
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<Product>> GetSelectList(string token)
        {
            var result = new ResultInfo<List<Product>>();

            try
            {
                var url = "/api/Product/GetSelectList?key=" + token;

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取沽清商品失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JArray)checkRet.values).ToObject<List<Product>>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取沽清商品期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 获取一级分类
        /// </summary>
        /// <param name="onlyEnabled">只要启用的分类</param>
        /// <returns></returns>
        public static ResultInfo<List<ProductCategory>> GetFirstCategory(string token, bool onlyEnabled)
        {
            var result = new ResultInfo<List<ProductCategory>>();

            try
            {
                var url = "/api/ProductCategory/GetFirstCategory?key={0}&onlyEnabled={1}";

                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, onlyEnabled));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取一级分类失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JArray)checkRet.values).ToObject<List<ProductCategory>>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取一级分类期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 获取指定分类的子分类（分页）
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<ProductCategory>> GetCategoryById(string token, int categoryId, int pageIndex, int pageSize)
        {
            var result = new ResultInfo<List<ProductCategory>>();

            try
            {
                var url = "/api/ProductCategory/GetCategoryById?key={0}&categoryId={1}&pageIndex={2}&pageSize={3}";

                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, categoryId, pageIndex, pageSize));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取二级分类失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JArray)checkRet.values).ToObject<List<ProductCategory>>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取二级分类期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 设置或取消沽清
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> OperateProductExtend(string token, sv_product_extend product)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/Product/OperateProductExtend?key=" + token;
            var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(product));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "设置沽清失败" + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }

        /// <summary>
        /// 获取订单流水号
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<string> GetSerialNo(string token)
        {
            var result = new ResultInfo<string>();

            try
            {
                var url = "/api/Order/GetSerialNo?key=" + token;

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取流水号失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = checkRet.values.ToString();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取流水号期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 餐台下单（餐台已有挂单时为加菜）
        /// </summary>
        /// <returns>订单流水号</returns>
        public static ResultInfo<string> PlaceOrder(string token, without_list order)
        {
            var result = new ResultInfo<string>();

            try
            {
                var url = "/Catering/PlaceOrder?key=" + token;

                var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(order));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "下单失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = checkRet.values.ToString();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "下单期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 新增分类（ParentId 为 0 时为一级分类）
        /// </summary>
        /// <returns>新增的分类</returns>
        public static ResultInfo<ProductCategory> AddCategory(string token, ProductCategory category)
        {
            return Add("/api/ProductCategory/AddCategory?key=" + token, category, "新增分类");
        }

        /// <summary>
        /// 新增商品
        /// </summary>
        /// <returns>新增的商品</returns>
        public static ResultInfo<Product> AddProduct(string token, Product product)
        {
            return Add("/api/Product/AddProduct?key=" + token, product, "新增商品");
        }

        /// <summary>
        /// 提交新增的数据，应答为新增的数据（带后台的编号）
        /// </summary>
        private static ResultInfo<T> Add<T>(string url, T data, string name)
        {
            var result = new ResultInfo<T>();

            try
            {
                var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(data));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = name + "失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JObject)checkRet.values).ToObject<T>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = name + "期间，应用程序发生错误";
            }

            return result;
        }
    }
}
