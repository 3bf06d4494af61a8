/*
 * Calls the back end over HTTP with WebClient, either as a GET or as a JSON POST to a path joined
 * onto BaseUrl, and parses the response body as JSON into ResultInfo<T>. Send owns the client's
 * lifetime and turns every failure into a logged message instead of an exception, so callers check
 * IsSucc and Msg.
 */
using Selvania.Model;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Text;

namespace Selvania.Common
{
    /// <summary>
    /// 访问后台接口：相对地址接在 BaseUrl（默认为配置 ApiUrl）之后，应答按 JSON 读成 T
    /// </summary>
    public class HttpHelper
    {
        public HttpHelper()
        {
            this.BaseUrl = Global.ApiUrl;
        }

        public string BaseUrl { get; set; }

        public ResultInfo<T> HttpGet<T>(string url)
        {
            return this.Send<T>(url, client => client.DownloadString(this.ToAbsolute(url)));
        }

        public ResultInfo<T> HttpPost<T>(string url, string json)
        {
            return this.Send<T>(url, client =>
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(this.ToAbsolute(url), "POST", json ?? string.Empty);
            });
        }

        private Uri ToAbsolute(string url)
        {
            return new Uri((this.BaseUrl ?? string.Empty).TrimEnd('/') + "/" + url.TrimStart('/'));
        }

        private ResultInfo<T> Send<T>(string url, Func<WebClient, string> request)
        {
            var result = new ResultInfo<T>();
            string body;
            try
            {
                using (var client = new WebClient() { Encoding = Encoding.UTF8 })
                {
                    // The request delegate, including the ToAbsolute call inside it, runs within
                    // this try, so a bad URL and a connection error both end up in the first
                    // catch.
                    body = request(client);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error(url + " " + ex.Message, ex);
                result.Msg = "网络请求失败：" + ex.Message;
                return result;
            }
            try
            {
                result.Data = JsonConvert.DeserializeObject<T>(body);
                // A body of "null" deserializes to null and is reported with its own message; for
                // a value-type T, Data is never null, so this check always passes.
                result.IsSucc = result.Data != null;
                if (!result.IsSucc) result.Msg = "服务器没有返回数据";
            }
            catch (Exception ex)
            {
                AppLogger.Error(url + " " + ex.Message, ex);
                result.Msg = "无法读取服务器的应答：" + ex.Message;
            }
            return result;
        }
    }
}
