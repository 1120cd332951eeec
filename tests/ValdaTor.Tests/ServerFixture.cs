using Caliburn.Micro;
using Microsoft.AspNetCore.Builder;
using RaldaVel;
using ValdaTor.Server;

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
}
