global using static ValdaTor.Tests.Steps;
using System.Reflection;
using Caliburn.Micro;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using RaldaVel;
using RalletraControl.Common;
using QuaroDor;
using RenraVex;
using ValdaTor.Server;
using ValdaTor.ViewModels;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ValdaTor.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free port of 127.0.0.1, points the program's settings at it and
    /// sets up IoC and the app database as the program's start does.
    /// </summary>
    public sealed class ServerFixture : IAsyncLifetime
    {
        public WebApplication App { get; private set; }

        public Store Store => StandInServer.StoreOf(App);

        public string BaseAddress { get; private set; }

        public async Task InitializeAsync()
        {
            App = StandInServer.Create("http://127.0.0.1:0");
            await App.StartAsync();
            BaseAddress = App.BaseAddress().TrimEnd('/');
            ServiceReqInfo.ApiUrl = BaseAddress + "/api/";
            ServiceReqInfo.PlayAudioHost = ServiceReqInfo.DownAudioHost = BaseAddress + "/media/";
            ServiceReqInfo.ENPronunciationUrl = BaseAddress + "/voice/en/";
            ServiceReqInfo.USPronunciationUrl = BaseAddress + "/voice/us/";
            ServiceReqInfo.HotSearchKeywordsUrl = BaseAddress + "/hotkeywords";
            ServiceReqInfo.SpeechScoreUrl = BaseAddress + "/eval/mp3";
            ServiceReqInfo.PayOrderUrl = BaseAddress + "/orders/";
            ServiceReqInfo.FileUploadUrl = BaseAddress + "/upload";
            AppServices.Register(new SimpleContainer());
            await AppServices.OpenAppDataBase();
        }

        public async Task DisposeAsync() => await App.DisposeAsync();
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// The steps the tests share: signing in as the sign-in screen does, and a screen's own methods.
    /// </summary>
    public static class Steps
    {
        /// <summary>
        /// Signs in through the sign-in screen
        /// </summary>
        public static async Task SignIn(string user = "student1", string password = "pass123") =>
            Assert.True(await new LoginViewModel { UserName = user, Password = password }.SignIn());

        /// <summary>
        /// A new user (the name made unique, password pw1234) with the given beans, new to this machine too, signed in
        /// through the sign-in screen
        /// </summary>
        public static async Task<User> SignInNew(this ServerFixture server, string name, string mobile = null, int beans = 0)
        {
            var user = server.Store.AddUser(name += Guid.NewGuid().ToString("N")[..6], "pw1234", mobile);
            lock (server.Store.Sync)
                server.Store.Kind("wallets").Add(new JObject { ["uid"] = user.Uid, ["beans"] = beans, ["vip_end"] = 0 });
            // An earlier run may have left local data under the same id.
            var local = Path.Combine(AppContext.BaseDirectory, "AllUser", $"{user.Uid}");
            if (Directory.Exists(local))
                Directory.Delete(local, true);
            await SignIn(name, "pw1234");
            return user;
        }

        /// <summary>
        /// Becomes VIP as the pay prompt does: a 12-month order, paid by the test's own call on the store, then the
        /// program's own check of the order
        /// </summary>
        public static async Task BuyVip(this ServerFixture server, ViewModelBase vm)
        {
            var plans = (await UserService.ServiceInstance.GetVIPPayConditionList()).Data.PriceList.ToBindableCollection();
            var info = new PayContentInfo { PayType = 2, PriceList = plans, SelectedTypeIndex = plans.FindIndex(p => p.Months == 12) };
            var (orderId, _, _) = await vm.AlipayOp(plans[info.SelectedTypeIndex].Id, plans[info.SelectedTypeIndex].Price, 2);
            Assert.True(server.Store.MarkPaid(orderId));
            Assert.True(await vm.CheckPayIsSuccess(orderId, info));
        }

        /// <summary>
        /// Calls a view-model method (private ones too) and awaits it when it returns a task
        /// </summary>
        public static async Task<object> Call(object vm, string method, params object[] args)
        {
            var m = vm.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(p => p.Name == method && p.GetParameters().Length == args.Length);
            var result = m.Invoke(vm, args);
            if (result is Task task)
            {
                await task;
                return task.GetType().GetProperty("Result")?.GetValue(task);
            }
            return result;
        }

        /// <summary>
        /// Runs a view model's loader that its OnInitialize runs (OnInitialize itself shows the loading text in the window)
        /// </summary>
        public static Task Load(object vm, string loader) => Call(vm, loader);
    }
}
