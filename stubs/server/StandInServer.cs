// Stand-in for the program's backend, written from the client's callers (RaldaVel/ServiceBase.cs and the services).
//
// README
// An ASP.NET Core minimal API bound to 127.0.0.1. Its state is an in-memory Store seeded from one data file
// (data.json here, copied to the output as StandInServer.data.json); every answer is computed from the request
// and the store, never canned.
//
//   POST /api/{name}   the API names the services send (ServiceBase.GetDataResult). Body: the JSON of the parameter
//                      object; with header "encode: 1" that JSON encoded by the native EncryptStr(0, json, false).
//                      Identity in headers uid, key, token. Reply: {Code, Msg, Error, Data, Token, Key, PageIndex,
//                      PageSize, PageCount}; Code "200" ok, "401" signed out, "404" unknown name, others with a Msg.
//
// Adding an API name: in a new file of this folder write a static method `ApiReply Name(ApiRequest r)` in any class
// (e.g. `static partial class Handlers`) and mark it [Api("the_api_name")]; add `SignIn = false` when the name works
// without a session. Adding another route (media, upload, pay, ...): a static method `void Map(WebApplication app)`
// marked [Routes]. Both are found by reflection at Create; no list to edit.
//
// Tests: var app = StandInServer.Create("http://127.0.0.1:0"); await app.StartAsync(); var url = app.BaseAddress();
//        var store = StandInServer.StoreOf(app);  store.LastCode(mobile, "register") is the code the SMS would carry.

using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    /// <summary>
    /// 后端替身: 建立并配置服务
    /// </summary>
    public static class StandInServer
    {
        /// <summary>
        /// 种子数据文件在输出目录中的名字
        /// </summary>
        public const string DataFileName = "StandInServer.data.json";

        #region 建立
        /// <summary>
        /// 建立绑定到 url 的服务(不启动); 端口 0 由系统分配, 启动后以 BaseAddress() 读出
        /// </summary>
        /// <param name="url">如 "http://127.0.0.1:0"</param>
        /// <param name="dataFile">种子数据文件, 默认为程序目录下的 StandInServer.data.json</param>
        public static WebApplication Create(string url, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory,
                // Many servers start in one test run: no file watchers for configuration.
                Args = new[] { "--hostBuilder:reloadConfigOnChange=false" }
            });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            var store = Store.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, DataFileName));
            builder.Services.AddSingleton(store);

            var app = builder.Build();
            app.MapPost("/api/{name}", async (string name, HttpRequest request) =>
            {
                string body;
                using (var reader = new StreamReader(request.Body, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                string Header(string h) => request.Headers.TryGetValue(h, out var v) ? v.ToString() : null;

                var reply = Dispatch(store, name, body, Header("encode") == "1", Header("uid"), Header("key"), Header("token"));
                return Results.Text(JsonConvert.SerializeObject(reply), "application/json", Encoding.UTF8);
            });
            foreach (var map in Registry.RouteMaps)
                map(app);
            return app;
        }
        #endregion

        #region 访问
        /// <summary>
        /// 服务启动后实际绑定的地址, 如 "http://127.0.0.1:39123"
        /// </summary>
        public static string BaseAddress(this WebApplication app)
        {
            var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses;
            return addresses?.FirstOrDefault() ?? app.Urls.FirstOrDefault();
        }

        /// <summary>
        /// 服务的数据(测试在进程内读写)
        /// </summary>
        public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();
        #endregion

        #region 分派
        /// <summary>
        /// 以接口名找到处理方法并执行: 解码参数, 识别身份, 需登录的接口在身份不符时答 401
        /// </summary>
        public static ApiReply Dispatch(Store store, string name, string body, bool encoded, string uid, string key, string token)
        {
            if (!Registry.Apis.TryGetValue(name ?? "", out var api))
                return ApiReply.Fail("404", "接口不存在", name);
            try
            {
                var json = encoded ? SolnoRoSecurity.Decrypt(body) : body;
                JObject para;
                try
                {
                    para = string.IsNullOrWhiteSpace(json) ? new JObject() : JObject.Parse(json);
                }
                catch (JsonException ex)
                {
                    return ApiReply.Fail("400", "参数错误", ex.Message);
                }

                lock (store.Sync)
                {
                    var request = new ApiRequest
                    {
                        Name = name,
                        Body = para,
                        Uid = int.TryParse(uid, out var u) ? u : 0,
                        Key = key ?? "",
                        Token = token ?? "",
                        Store = store
                    };
                    request.User = store.SignedIn(request.Uid, request.Key, request.Token);
                    if (api.SignIn && request.User == null)
                        return ApiReply.Fail("401", "登录已失效，请重新登录");
                    return api.Handler(request) ?? ApiReply.Ok();
                }
            }
            catch (Exception ex)
            {
                return ApiReply.Fail("500", "服务器错误", ex.GetBaseException().Message);
            }
        }
        #endregion
    }

    #region 请求与回复
    /// <summary>
    /// 一次接口请求: 已解码的参数与身份
    /// </summary>
    public class ApiRequest
    {
        public string Name { get; set; }

        /// <summary>
        /// 参数(已解码的 JSON)
        /// </summary>
        public JObject Body { get; set; }

        public int Uid { get; set; }

        public string Key { get; set; }

        public string Token { get; set; }

        public Store Store { get; set; }

        /// <summary>
        /// 请求头中身份对应的已登录用户, 身份不符时为 null
        /// </summary>
        public User User { get; set; }

        /// <summary>
        /// 参数中的文本字段(去首尾空白), 没有时为 null
        /// </summary>
        public string Str(string field) => Body[field]?.Type == JTokenType.Null ? null : Body[field]?.ToString().Trim();

        /// <summary>
        /// 参数中的整数字段, 没有或不是数时为 fallback
        /// </summary>
        public int Int(string field, int fallback = 0) => int.TryParse(Str(field), out var v) ? v : fallback;

        /// <summary>
        /// 参数中客户端以 EncryptString(0, …, false) 编码的字段, 解码后
        /// </summary>
        public string Secret(string field) => string.IsNullOrEmpty(Str(field)) ? Str(field) : SolnoRoSecurity.Decrypt(Str(field));

        /// <summary>
        /// 参数读作对象
        /// </summary>
        public T As<T>() => Body.ToObject<T>();
    }

    /// <summary>
    /// 接口回复, 即客户端的 DataResponse
    /// </summary>
    public class ApiReply
    {
        public string Code { get; set; }

        public string Msg { get; set; }

        public string Error { get; set; }

        public object Data { get; set; }

        public string Token { get; set; }

        public string Key { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public int PageCount { get; set; }

        public static ApiReply Ok(object data = null, string msg = "成功") => new ApiReply { Code = "200", Msg = msg, Data = data };

        public static ApiReply Fail(string code, string msg, string error = null) => new ApiReply { Code = code, Msg = msg, Error = error ?? msg };

        /// <summary>
        /// 一页数据: items 中第 pageIndex 页(从 1 起), 并填好分页字段
        /// </summary>
        public static ApiReply Page<T>(IEnumerable<T> items, int pageIndex, int pageSize, string msg = "成功")
        {
            var all = items.ToList();
            pageIndex = Math.Max(1, pageIndex);
            pageSize = pageSize > 0 ? pageSize : Math.Max(1, all.Count);
            return new ApiReply
            {
                Code = "200",
                Msg = msg,
                Data = all.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList(),
                PageIndex = pageIndex,
                PageSize = pageSize,
                PageCount = (all.Count + pageSize - 1) / pageSize
            };
        }
    }
    #endregion

    #region 注册
    /// <summary>
    /// 标记一个接口处理方法: static ApiReply M(ApiRequest r)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ApiAttribute : Attribute
    {
        public ApiAttribute(string name) { Name = name; }

        /// <summary>
        /// 接口名
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 是否需要登录(默认需要)
        /// </summary>
        public bool SignIn { get; set; } = true;
    }

    /// <summary>
    /// 标记一个添加路由的方法: static void M(WebApplication app)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RoutesAttribute : Attribute
    {
    }

    /// <summary>
    /// 以反射收集本程序集中标记的接口与路由
    /// </summary>
    internal static class Registry
    {
        internal record Api(bool SignIn, Func<ApiRequest, ApiReply> Handler);

        static readonly MethodInfo[] methods = typeof(Registry).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .ToArray();

        public static Dictionary<string, Api> Apis { get; } = BuildApis();

        public static List<Action<WebApplication>> RouteMaps { get; } = methods
            .Where(m => m.GetCustomAttribute<RoutesAttribute>() != null)
            .Select(m => Bind<Action<WebApplication>>(m, "static void M(WebApplication app)"))
            .ToList();

        static Dictionary<string, Api> BuildApis()
        {
            var apis = new Dictionary<string, Api>();
            foreach (var m in methods)
                foreach (var a in m.GetCustomAttributes<ApiAttribute>())
                {
                    if (!apis.TryAdd(a.Name, new Api(a.SignIn, Bind<Func<ApiRequest, ApiReply>>(m, "static ApiReply M(ApiRequest r)"))))
                        throw new InvalidOperationException($"API name '{a.Name}' has two handlers");
                }
            return apis;
        }

        static T Bind<T>(MethodInfo m, string shape) where T : Delegate
        {
            try
            {
                return m.CreateDelegate<T>();
            }
            catch (ArgumentException)
            {
                throw new InvalidOperationException($"{m.DeclaringType?.Name}.{m.Name} must be {shape}");
            }
        }
    }
    #endregion
}
