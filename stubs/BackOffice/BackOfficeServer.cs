// Stand-in for the shop's back-office server, which can't be had here. It keeps the shop's data in
// memory (loaded from data.json) and answers the routes that Selvania.DAL calls, in the envelope
// {"succeed", "errmsg", "values"}. Routes are the methods marked [Route] in the partial files.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

namespace BackOffice
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class RouteAttribute : Attribute
    {
        public RouteAttribute(string path, bool needKey = true)
        {
            this.Path = path;
            this.NeedKey = needKey;
        }

        public string Path { get; }

        public bool NeedKey { get; }
    }

    /// <summary>
    /// A route's request: the query string and the body.
    /// </summary>
    public sealed class Request
    {
        public NameValueCollection Query { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// The request's path, without the leading and trailing '/'.
        /// </summary>
        public string Path { get; set; }

        public string this[string name] => this.Query[name];

        /// <summary>
        /// The body as a JSON object (empty when there is no body).
        /// </summary>
        public JObject Json => JObject.Parse(string.IsNullOrEmpty(this.Body) ? "{}" : this.Body);

        public long Long(string name) => long.TryParse(this.Query[name], out var v) ? v : 0;

        public int Int(string name) => int.TryParse(this.Query[name], out var v) ? v : 0;

        public decimal Decimal(string name) => decimal.TryParse(this.Query[name], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0;

        public bool Bool(string name) => bool.TryParse(this.Query[name], out var v) && v;
    }

    /// <summary>
    /// A failed request: answered with succeed false and the message.
    /// </summary>
    public sealed class RefusedException : Exception
    {
        public RefusedException(string message) : base(message) { }
    }

    /// <summary>
    /// An answer sent as it is, outside the envelope; no body answers 404.
    /// </summary>
    public sealed class RawAnswer
    {
        public byte[] Body { get; set; }

        public string ContentType { get; set; }
    }

    public sealed partial class BackOfficeServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Tuple<MethodInfo, bool>> routes = new Dictionary<string, Tuple<MethodInfo, bool>>(StringComparer.OrdinalIgnoreCase);
        private readonly object locker = new object();

        /// <summary>
        /// The shop's data, one array per table name.
        /// </summary>
        public JObject Data { get; }

        public BackOfficeServer(string dataFile = null)
        {
            dataFile = dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            this.Data = JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
            foreach (var method in typeof(BackOfficeServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                foreach (var route in method.GetCustomAttributes<RouteAttribute>())
                {
                    this.routes.Add(route.Path.Trim('/'), Tuple.Create(method, route.NeedKey));
                }
            }
        }

        public string Prefix { get; private set; }

        public void Start(string prefix)
        {
            this.Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            this.listener.Prefixes.Add(this.Prefix);
            this.listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (this.listener.IsListening) this.listener.Stop();
            this.listener.Close();
        }

        private void Listen()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try { context = this.listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => this.Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var envelope = new JObject { { "succeed", false }, { "errmsg", null }, { "values", null } };
            try
            {
                var path = context.Request.Url.AbsolutePath.Trim('/');
                // A path with no route of its own goes to the route of its nearest parent folder.
                var folder = path;
                Tuple<MethodInfo, bool> route;
                while (!this.routes.TryGetValue(folder, out route))
                {
                    if (folder.IndexOf('/') < 0)
                    {
                        Write(context, null, null);
                        return;
                    }
                    folder = folder.Substring(0, folder.LastIndexOf('/'));
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var request = new Request { Query = context.Request.QueryString, Body = body, Path = path };
                object values;
                lock (this.locker)
                {
                    if (route.Item2 && request["key"] != (string)this.Data["account"]["key"])
                    {
                        throw new RefusedException("key 无效，请重新登录");
                    }
                    values = route.Item1.Invoke(this, new object[] { request });
                }
                if (values is RawAnswer raw)
                {
                    Write(context, raw.Body, raw.ContentType);
                    return;
                }
                if (values is Tuple<object, string> paged)
                {
                    envelope["values"] = ToToken(paged.Item1);
                    envelope["errmsg"] = paged.Item2;
                }
                else
                {
                    envelope["values"] = ToToken(values);
                }
                envelope["succeed"] = true;
            }
            catch (Exception ex)
            {
                var error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                envelope["errmsg"] = error is RefusedException ? error.Message : "服务器错误：" + error.Message;
            }
            Write(context, Encoding.UTF8.GetBytes(envelope.ToString(Formatting.None)), "application/json; charset=utf-8");
        }

        private static void Write(HttpListenerContext context, byte[] body, string contentType)
        {
            if (body == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static JToken ToToken(object value)
        {
            return value == null ? JValue.CreateNull() : value as JToken ?? JToken.FromObject(value);
        }

        #region data
        /// <summary>
        /// The rows of a table.
        /// </summary>
        private JArray Table(string name)
        {
            return (JArray)(this.Data["tables"][name] ?? (this.Data["tables"][name] = new JArray()));
        }

        /// <summary>
        /// The row whose field equals the value, else a refusal.
        /// </summary>
        private JObject Find(string table, string field, object value, string message)
        {
            var row = this.Table(table).Children<JObject>().FirstOrDefault(q => (string)q[field] == Convert.ToString(value));
            return row ?? throw new RefusedException(message);
        }

        /// <summary>
        /// The next id of a table's id field.
        /// </summary>
        private long NextId(string table, string field)
        {
            return this.Table(table).Select(q => (long?)q[field] ?? 0).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>
        /// One page of rows with the total in errmsg, as the paged routes answer.
        /// </summary>
        private static Tuple<object, string> Page(IEnumerable<JToken> rows, int pageIndex, int pageSize)
        {
            var list = rows.ToList();
            var page = pageSize > 0 ? list.Skip(Math.Max(pageIndex - 1, 0) * pageSize).Take(pageSize) : list;
            return Tuple.Create((object)new JArray(page.Select(q => q.DeepClone())), list.Count.ToString());
        }
        #endregion
    }
}
