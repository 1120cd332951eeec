// Stand-in for the program's backend: the account, VIP, beans and pay API names, the WeChat order route, and file
// upload, written from the client's callers (RaldaVel/UserService.cs: GetUserStudyDifficultyList,
// SolnoRoBeansPayInfo, SolnoRoBeansPayVIPInfo; UserService.WordsVipAndLevel.cs: GetUserVIPDetailInfo,
// GetUserSolnoRoBeans, GetVIPInfo, CheckIsVIP; UserService.Pay.cs: GetVIPPayConditionList, GetOrderPayIsSuccess,
// GetUserAlipayInfo, GetUserWeixinPayQrCode; UserService.Account.cs: GetImageServerToken, ModifyUserPassword,
// BindUserInfo, IsBindUserMobile, ModifyUserName; FileService.cs: FileUpload).
//
// Kinds in data.json: "wallets" (per user: beans, vip_end as Unix seconds, 0 none, -1 lifetime), "vipprices" (the
// VIP plans: id, title, months (0 lifetime), price, beans), "vipbenefits" (customer_getvipmsg), "viprecommend"
// (xueba_viprecommendlist, by grade; grade 0 for every grade), "paycourses" (the priced courses on sale: catid, title,
// price in yuan, beans; a programme of "programs" with a price or playcost is on sale too). Made at run time: "orders"
// and "uploads". A bought course's catid joins the user's "paid_courses": Handlers.HasBought(store, uid, catid).
//
// Pay: every order starts unpaid and no route pays it; only a test's own call, store.MarkPaid(orderId) (PayStore
// below), marks it paid: a VIP order extends the user's VIP by the plan's months, a course order records the purchase.

using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    static partial class Handlers
    {
        #region 回复码
        const string NoSuchOrderItem = "50011";
        const string AlreadyBound = "50013";
        const string AlreadyBought = "50014";
        #endregion

        #region 资料
        /// <summary>
        /// 修改昵称(即用户名): 不能为空, 不能与别人的相同
        /// </summary>
        [Api("customer_setprofile")]
        static ApiReply SetProfile(ApiRequest r)
        {
            var name = r.Str("newsusername");
            if (string.IsNullOrEmpty(name))
                return ApiReply.Fail(EmptyOrMalformed, "昵称不能为空");
            if (r.Store.Users.Any(u => u.Uid != r.User.Uid && string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase)))
                return ApiReply.Fail(AlreadyRegistered, "该昵称已被使用");
            r.User.UserName = name;
            return ApiReply.Ok(new JObject { ["username"] = name }, "修改昵称成功");
        }

        /// <summary>
        /// 修改密码: 旧密码与新密码均以 EncryptString(0, …) 编码; 旧密码不对时拒绝
        /// </summary>
        [Api("updatepassword")]
        static ApiReply UpdatePassword(ApiRequest r)
        {
            var password = r.Secret("password");
            var newPassword = r.Secret("newpassword");
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(newPassword))
                return ApiReply.Fail(EmptyOrMalformed, "密码不能为空");
            if (r.User.Password != password)
                return ApiReply.Fail(WrongPassword, "当前密码错误");
            r.User.Password = newPassword;
            return ApiReply.Ok(msg: "修改密码成功");
        }

        /// <summary>
        /// 首次绑定手机(flag 2, 验证码用途 bind)或邮箱(flag 1), 以登录密码确认; 已绑定的要走更换绑定
        /// </summary>
        [Api("customer_userbind")]
        static ApiReply UserBind(ApiRequest r) => BindAccount(r, false);

        /// <summary>
        /// 更换绑定的手机或邮箱(参数以编码发来)
        /// </summary>
        [Api("customer_reuserbind")]
        static ApiReply ReUserBind(ApiRequest r) => BindAccount(r, true);

        static ApiReply BindAccount(ApiRequest r, bool isReBind)
        {
            var isEmail = r.Int("flag") == 1;
            var account = r.Str(isEmail ? "email" : "mobile");
            if (isEmail ? account?.Contains('@') != true : !IsMobile(account))
                return ApiReply.Fail(EmptyOrMalformed, isEmail ? "邮箱格式不正确" : "手机号码格式不正确");
            if (r.User.Password != r.Str("password"))
                return ApiReply.Fail(WrongPassword, "登录密码错误");
            var bound = isEmail ? r.User.Email : r.User.Mobile;
            if (!isReBind && !string.IsNullOrEmpty(bound))
                return ApiReply.Fail(AlreadyBound, isEmail ? "已绑定邮箱" : "已绑定手机号");
            var owner = isEmail ? r.Store.FindByEmail(account) : r.Store.FindByMobile(account);
            if (owner != null)
                return ApiReply.Fail(AlreadyRegistered, owner.Uid == r.User.Uid ? "已绑定该号码" : "该号码已被其他账号绑定");
            if (!r.Store.TakeCode(account, "bind", r.Str(isEmail ? "emailcode" : "mobilecode")))
                return ApiReply.Fail(WrongCode, "验证码错误或已失效");

            if (isEmail)
                r.User.Email = account;
            else
                r.User.Mobile = account;
            return ApiReply.Ok(new JObject { ["status"] = 1 }, isReBind ? "更换绑定成功" : "绑定成功");
        }

        /// <summary>
        /// 是否绑定了手机: status 1 是
        /// </summary>
        [Api("customer_isbindmobile")]
        static ApiReply IsBindMobile(ApiRequest r) =>
            ApiReply.Ok(new JObject { ["status"] = string.IsNullOrEmpty(r.User.Mobile) ? 0 : 1 });

        /// <summary>
        /// 图片服务器的上传凭证, 一小时有效
        /// </summary>
        [Api("customer_getststoken")]
        static ApiReply GetStsToken(ApiRequest r) => ApiReply.Ok(new JObject
        {
            ["type"] = r.Int("type"),
            ["token"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
            ["expiration"] = AccountNow + 3600
        });
        #endregion

        #region 学习难度
        /// <summary>
        /// 用户的学习难度(个人中心的学习阶段, 即 Handlers.Level.cs 的用户等级, 以 v9_news_setuserstudylevel 设置); 没有设置过时 level 为 -1
        /// </summary>
        [Api("v9_news_getuserstudylevel")]
        static ApiReply GetUserStudyDifficulty(ApiRequest r)
        {
            var level = r.User.Extra.TryGetValue("level", out var id) ? r.Store.Kind("levels").FirstOrDefault(p => (int)p["level"] == (int)id) : null;
            return ApiReply.Ok(new JObject { ["level"] = level?["level"] ?? -1, ["name"] = level?["name"] ?? "" });
        }
        #endregion

        #region VIP 与可可豆
        /// <summary>
        /// 会员页: 用户名、头像、可可豆、是否会员、到期时间与会员权益
        /// </summary>
        [Api("customer_getvipmsg")]
        static ApiReply GetVipMsg(ApiRequest r)
        {
            var wallet = Wallet(r.Store, r.User.Uid);
            var end = (long)wallet["vip_end"];
            return ApiReply.Ok(new JObject
            {
                ["username"] = r.User.UserName,
                ["totalpoint"] = wallet["beans"],
                ["icon"] = r.User.Icon ?? "",
                ["is_vip"] = IsVip(end) ? 1 : 0,
                ["end_time"] = end,
                ["vip_description"] = new JArray(r.Store.Kind("vipbenefits").Select(p => p.DeepClone()))
            });
        }

        /// <summary>
        /// 是否会员: is_vip, end_time(Unix 秒, 0 没有开通过, -1 终身)
        /// </summary>
        [Api("customer_isvip")]
        static ApiReply IsVipReply(ApiRequest r)
        {
            var end = (long)Wallet(r.Store, r.User.Uid)["vip_end"];
            return ApiReply.Ok(new JObject { ["is_vip"] = IsVip(end) ? 1 : 0, ["end_time"] = end });
        }

        /// <summary>
        /// 可可豆: levelinfo.total
        /// </summary>
        [Api("customer_getbroadsideinfo")]
        static ApiReply GetBroadsideInfo(ApiRequest r) =>
            ApiReply.Ok(new JObject { ["levelinfo"] = new JObject { ["total"] = Wallet(r.Store, r.User.Uid)["beans"] } });

        /// <summary>
        /// 年级的会员推荐内容: 该年级的与各年级通用(grade 0)的
        /// </summary>
        [Api("xueba_viprecommendlist")]
        static ApiReply VipRecommendList(ApiRequest r)
        {
            var grade = r.Int("grade", -1);
            return ApiReply.Ok(new JArray(r.Store.Kind("viprecommend")
                .Where(p => (int)p["grade"] == 0 || (int)p["grade"] == grade)
                .Select(p => { var item = (JObject)p.DeepClone(); item.Remove("grade"); return item; })));
        }

        /// <summary>
        /// 会员套餐与买家的到期时间: 续费从 end_time 起算(不是会员时为现在)
        /// </summary>
        [Api("customer_getvippricelist")]
        static ApiReply GetVipPriceList(ApiRequest r)
        {
            var end = (long)Wallet(r.Store, r.User.Uid)["vip_end"];
            return ApiReply.Ok(new JObject
            {
                ["price_list"] = new JArray(r.Store.Kind("vipprices").Select(p => p.DeepClone())),
                ["user_info"] = new JObject { ["end_time"] = end == -1 ? "" : AccountLocalTime(Math.Max(end, AccountNow)).ToString("yyyy-MM-dd HH:mm:ss") }
            });
        }

        /// <summary>
        /// 以可可豆开通会员: vip_id 为套餐, 豆不够时 status 0
        /// </summary>
        [Api("customer_buyvipservice")]
        static ApiReply BuyVipService(ApiRequest r)
        {
            var plan = VipPlan(r.Store, r.Int("vip_id"));
            if (plan == null)
                return ApiReply.Fail(NoSuchOrderItem, "会员套餐不存在");
            var wallet = Wallet(r.Store, r.User.Uid);
            var paid = (int)wallet["beans"] >= (int)plan["beans"];
            if (paid)
            {
                wallet["beans"] = (int)wallet["beans"] - (int)plan["beans"];
                wallet["vip_end"] = ExtendVip((long)wallet["vip_end"], (int)plan["months"]);
            }
            var end = (long)wallet["vip_end"];
            return ApiReply.Ok(new JObject
            {
                ["status"] = paid ? 1 : 0,
                ["total_point"] = wallet["beans"],
                ["end_time"] = end,
                ["end_date"] = end == -1 ? "终身" : end > 0 ? AccountLocalTime(end).ToString("yyyy-MM-dd") : ""
            }, paid ? "开通会员成功" : "可可豆不足");
        }

        /// <summary>
        /// 以可可豆购买课程: catids 中每个课程一项, status 1 已购买(含原先买过的), 0 未购买(豆不够或不以可可豆出售)
        /// </summary>
        [Api("v9_news_setplaylog")]
        static ApiReply SetPlayLog(ApiRequest r)
        {
            var catIds = (r.Body["catids"] as JArray)?.Select(p => (int)p).ToList();
            if (!(catIds?.Count > 0))
                return ApiReply.Fail(EmptyOrMalformed, "请选择课程");
            var wallet = Wallet(r.Store, r.User.Uid);
            var shortOfBeans = false;
            var list = new JArray();
            foreach (var catId in catIds)
            {
                var sale = CourseSale(r.Store, catId);
                var bought = HasBought(r.Store, r.User.Uid, catId);
                if (!bought && (int?)sale?["beans"] > 0)
                {
                    if ((int)wallet["beans"] >= (int)sale["beans"])
                    {
                        wallet["beans"] = (int)wallet["beans"] - (int)sale["beans"];
                        AddPurchase(r.Store, r.User.Uid, catId);
                        bought = true;
                    }
                    else
                        shortOfBeans = true;
                }
                list.Add(new JObject { ["catid"] = catId, ["status"] = bought ? 1 : 0 });
            }
            foreach (var item in list)
                item["total_point"] = wallet["beans"];
            return ApiReply.Ok(list, shortOfBeans ? "可可豆不足" : list.All(p => (int)p["status"] == 1) ? "购买成功" : "课程不在售");
        }
        #endregion

        #region 订单
        /// <summary>
        /// 支付宝订单(参数以编码发来): order_type 1 课程(from_id 为课程), 2、4、10 会员(from_id 为套餐); 答订单号与支付页
        /// </summary>
        [Api("customer_getalipayorderinfo")]
        static ApiReply GetAlipayOrderInfo(ApiRequest r)
        {
            var (order, error) = NewOrder(r.Store, r.User, r.Int("order_type"), r.Int("from_id"), "alipay");
            if (order == null)
                return error;
            return ApiReply.Ok(new JObject
            {
                ["order_id"] = order["order_id"],
                ["pay_url"] = PayStore.BaseAddressOf(r.Store) + "/orders/alipay/" + order["order_id"]
            });
        }

        /// <summary>
        /// 订单状态: status 1 已支付; 只查得到自己的订单
        /// </summary>
        [Api("customer_getorderstatus")]
        static ApiReply GetOrderStatus(ApiRequest r)
        {
            var order = FindOrder(r.Store, r.Str("order_id"));
            if (order == null || (int)order["uid"] != r.User.Uid)
                return ApiReply.Fail(NoSuchOrderItem, "订单不存在");
            return ApiReply.Ok(new JObject { ["order_id"] = order["order_id"], ["status"] = order["status"] });
        }

        /// <summary>
        /// 新订单(未支付); 类型或商品不对、课程已买过时为回复
        /// </summary>
        static (JObject Order, ApiReply Error) NewOrder(Store store, User user, int type, int fromId, string method)
        {
            double price;
            var months = 0;
            if (IsVipOrder(type))
            {
                var plan = VipPlan(store, fromId);
                if (plan == null)
                    return (null, ApiReply.Fail(NoSuchOrderItem, "请选择会员套餐"));
                price = (double)plan["price"];
                months = (int)plan["months"];
            }
            else if (type == 1)
            {
                var sale = CourseSale(store, fromId);
                if (sale == null)
                    return (null, ApiReply.Fail(NoSuchOrderItem, "课程不存在或无须购买"));
                if (HasBought(store, user.Uid, fromId))
                    return (null, ApiReply.Fail(AlreadyBought, "已购买该课程"));
                price = (double)sale["price"];
            }
            else
                return (null, ApiReply.Fail(EmptyOrMalformed, "不支持的订单类型"));

            var order = new JObject
            {
                ["order_id"] = DateTime.Now.ToString("yyyyMMddHHmmss") + RandomNumberGenerator.GetInt32(100000, 1000000),
                ["uid"] = user.Uid,
                ["order_type"] = type,
                ["from_id"] = fromId,
                ["price"] = price,
                ["months"] = months,
                ["method"] = method,
                ["status"] = 0
            };
            store.Kind("orders").Add(order);
            return (order, null);
        }

        internal static bool IsVipOrder(int type) => type == 2 || type == 4 || type == 10;

        internal static JObject FindOrder(Store store, string orderId) =>
            store.Kind("orders").OfType<JObject>().FirstOrDefault(p => (string)p["order_id"] == orderId);
        #endregion

        #region 数据
        static long AccountNow => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        static DateTime AccountLocalTime(long unixTime) => DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;

        static bool IsVip(long end) => end == -1 || end > AccountNow;

        /// <summary>
        /// 会员延长 months 个月(0 为终身), 从到期时间与现在中较晚的起算, 按本地时间加月, 同客户端的计算
        /// </summary>
        internal static long ExtendVip(long end, int months) => months == 0 || end == -1 ? -1 :
            new DateTimeOffset(AccountLocalTime(Math.Max(end, AccountNow)).AddMonths(months)).ToUnixTimeSeconds();

        /// <summary>
        /// 用户的可可豆与会员到期时间(没有时新建)
        /// </summary>
        internal static JObject Wallet(Store store, int uid)
        {
            var wallet = store.Kind("wallets").OfType<JObject>().FirstOrDefault(p => (int)p["uid"] == uid);
            if (wallet == null)
                store.Kind("wallets").Add(wallet = new JObject { ["uid"] = uid, ["beans"] = 0, ["vip_end"] = 0L });
            return wallet;
        }

        static JObject VipPlan(Store store, int id) => store.Kind("vipprices").OfType<JObject>().FirstOrDefault(p => (int)p["id"] == id);

        /// <summary>
        /// 在售的付费课程(catid, price, beans): "paycourses" 中的, 或 "programs" 中有价格的节目; 不在售时为 null
        /// </summary>
        internal static JObject CourseSale(Store store, int catId)
        {
            var sale = store.Kind("paycourses").OfType<JObject>().FirstOrDefault(p => (int)p["catid"] == catId);
            var program = sale == null ? store.Kind("programs").OfType<JObject>().FirstOrDefault(p => (int?)p["catid"] == catId) : null;
            if ((double?)program?["price"] > 0 || (int?)program?["playcost"] > 0)
                sale = new JObject { ["catid"] = catId, ["title"] = program["catname"], ["price"] = program["price"], ["beans"] = program["playcost"] };
            return sale;
        }

        /// <summary>
        /// 用户是否已买了该课程(以可可豆或已支付的订单): 在其 paid_courses 中
        /// </summary>
        internal static bool HasBought(Store store, int uid, int catId) =>
            store.FindUser(uid)?.Extra.TryGetValue("paid_courses", out var list) == true && list.Any(p => (int)p == catId);

        internal static void AddPurchase(Store store, int uid, int catId)
        {
            var user = store.FindUser(uid);
            if (user == null)
                return;
            if (!(user.Extra.TryGetValue("paid_courses", out var list) && list is JArray))
                user.Extra["paid_courses"] = list = new JArray();
            ((JArray)list).Add(catId);
        }
        #endregion

        #region 路由
        /// <summary>
        /// 微信订单与支付页(/orders/), 文件上传(/upload)
        /// </summary>
        [Routes]
        static void MapAccountRoutes(WebApplication app)
        {
            var store = StandInServer.StoreOf(app);
            PayStore.Register(store, app);

            // 微信订单: wechat[vip](desktop|uwp)/{商品}/{用户}/{类型}; 订单的二维码图片; 支付宝支付页
            app.MapGet("/orders/{*path}", (string path) =>
            {
                lock (store.Sync)
                {
                    var m = Regex.Match(path ?? "", @"^wechat(vip)?(desktop|uwp)/(\d+)/(\d+)/(\d+)$");
                    if (m.Success)
                    {
                        var user = store.FindUser(int.Parse(m.Groups[4].Value));
                        var (order, error) = user == null ? (null, ApiReply.Fail(NoSuchUser, "用户不存在"))
                            : NewOrder(store, user, int.Parse(m.Groups[5].Value), int.Parse(m.Groups[3].Value), "wechat");
                        var reply = order == null ? error : ApiReply.Ok(new JObject
                        {
                            ["order_id"] = order["order_id"],
                            ["pay_url"] = PayStore.BaseAddressOf(store) + "/orders/qrcode/" + order["order_id"] + ".png"
                        });
                        return Results.Text(JsonConvert.SerializeObject(reply), "application/json", Encoding.UTF8);
                    }
                    m = Regex.Match(path ?? "", @"^(qrcode|alipay)/(\w+?)(\.png)?$");
                    var found = m.Success ? FindOrder(store, m.Groups[2].Value) : null;
                    if (found == null)
                        return Results.NotFound();
                    if (m.Groups[1].Value == "qrcode")
                        return Results.Bytes(QrImage((string)found["order_id"]), "image/png");
                    return Results.Content($"<html><body><h3>订单 {found["order_id"]}</h3><p>金额 {found["price"]} 元</p><p>{((int)found["status"] == 1 ? "已支付" : "未支付")}</p></body></html>", "text/html", Encoding.UTF8);
                }
            });

            // 上传(表单: type, key, file; 身份在请求头): 存在内存中, 答文件地址; 头像(type 1)即为用户的新头像
            app.MapPost("/upload", async (HttpRequest request) =>
            {
                string Header(string h) => request.Headers.TryGetValue(h, out var v) ? v.ToString() : null;
                var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
                var file = form?.Files["file"];
                byte[] bytes = null;
                if (file != null)
                {
                    using var ms = new MemoryStream();
                    await file.CopyToAsync(ms);
                    bytes = ms.ToArray();
                }
                ApiReply reply;
                lock (store.Sync)
                {
                    var user = store.SignedIn(int.TryParse(Header("uid"), out var uid) ? uid : 0, Header("key") ?? "", Header("token") ?? "");
                    var key = form?["key"].ToString().Trim('/', ' ');
                    if (user == null)
                        reply = ApiReply.Fail("401", "登录已失效，请重新登录");
                    else if (string.IsNullOrEmpty(key) || !(bytes?.Length > 0))
                        reply = ApiReply.Fail(EmptyOrMalformed, "文件不能为空");
                    else
                    {
                        var uploads = store.Kind("uploads");
                        uploads.Where(p => (string)p["key"] == key).ToList().ForEach(p => p.Remove());
                        uploads.Add(new JObject { ["key"] = key, ["uid"] = user.Uid, ["type"] = form["type"].ToString(), ["data"] = Convert.ToBase64String(bytes) });
                        var url = PayStore.BaseAddressOf(store) + "/upload/" + key;
                        if (form["type"] == "1")
                            user.Icon = url;
                        reply = ApiReply.Ok(url, "上传成功");
                    }
                }
                return Results.Text(JsonConvert.SerializeObject(reply), "application/json", Encoding.UTF8);
            });

            app.MapGet("/upload/{*key}", (string key) =>
            {
                lock (store.Sync)
                {
                    var item = store.Kind("uploads").FirstOrDefault(p => (string)p["key"] == key);
                    if (item == null)
                        return Results.NotFound();
                    var type = Path.GetExtension(key).ToLowerInvariant() switch
                    {
                        ".jpg" or ".jpeg" => "image/jpeg",
                        ".png" => "image/png",
                        ".mp3" => "audio/mpeg",
                        ".mp4" => "video/mp4",
                        _ => "application/octet-stream"
                    };
                    return Results.Bytes(Convert.FromBase64String((string)item["data"]), type);
                }
            });
        }

        /// <summary>
        /// 订单的二维码图片: 由订单号的散列画出的 25×25 格黑白 PNG(每格 6 像素, 四周留白)
        /// </summary>
        static byte[] QrImage(string orderId)
        {
            const int cells = 25, scale = 6, border = 2, size = (cells + border * 2) * scale;
            var bits = SHA256.HashData(Encoding.UTF8.GetBytes(orderId ?? ""));
            var raw = new byte[size * (size + 1)];
            for (var y = 0; y < size; y++)
            {
                raw[y * (size + 1)] = 0;
                for (var x = 0; x < size; x++)
                {
                    int cx = x / scale - border, cy = y / scale - border;
                    var inside = cx >= 0 && cy >= 0 && cx < cells && cy < cells;
                    var n = cy * cells + cx;
                    var dark = inside && (bits[(n / 8) % bits.Length] >> (n % 8) & 1) == 1;
                    raw[y * (size + 1) + 1 + x] = (byte)(dark ? 0 : 255);
                }
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, size);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), size);
            header[8] = 8; // 8 位灰度
            PngChunk(png, "IHDR", header);
            using (var data = new MemoryStream())
            {
                using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
                    z.Write(raw);
                PngChunk(png, "IDAT", data.ToArray());
            }
            PngChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void PngChunk(Stream png, string type, byte[] data)
        {
            var head = new byte[8];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            png.Write(head);
            png.Write(data);
            var crc = 0xFFFFFFFFu;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(tail, ~crc);
            png.Write(tail);
        }
        #endregion
    }

    /// <summary>
    /// 支付的进程内操作: 仅供测试把订单标为已支付(没有路由能这样做)
    /// </summary>
    public static class PayStore
    {
        static readonly ConditionalWeakTable<Store, WebApplication> apps = new();

        internal static void Register(Store store, WebApplication app) => apps.AddOrUpdate(store, app);

        /// <summary>
        /// 服务的地址(启动后), 如 "http://127.0.0.1:39123"
        /// </summary>
        internal static string BaseAddressOf(Store store) => apps.TryGetValue(store, out var app) ? app.BaseAddress()?.TrimEnd('/') : "";

        /// <summary>
        /// 把订单标为已支付: 会员订单按套餐的月数延长会员(0 为终身), 课程订单记下购买; 订单不存在或已支付时为 false
        /// </summary>
        public static bool MarkPaid(this Store store, string orderId)
        {
            lock (store.Sync)
            {
                var order = Handlers.FindOrder(store, orderId);
                if (order == null || (int)order["status"] == 1)
                    return false;
                order["status"] = 1;
                var uid = (int)order["uid"];
                if (Handlers.IsVipOrder((int)order["order_type"]))
                {
                    var wallet = Handlers.Wallet(store, uid);
                    wallet["vip_end"] = Handlers.ExtendVip((long)wallet["vip_end"], (int)order["months"]);
                }
                else
                    Handlers.AddPurchase(store, uid, (int)order["from_id"]);
                return true;
            }
        }
    }
}
