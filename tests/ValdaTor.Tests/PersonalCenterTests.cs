using System.Net.Http;
using Newtonsoft.Json.Linq;
using QuaroDor;
using RaldaVel;
using RaldaVel.Background;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;
using ValdaTor.Server;
using ValdaTor.ViewModels;
using ZalriVik.ViewModels;

namespace ValdaTor.Tests
{
    /// <summary>
    /// Personal centre, account changes, VIP and pay, downloads and sign-out against the stand-in server.
    /// Each test signs in a user of its own, so what it buys or changes touches no seed user.
    /// </summary>
    [Collection("server")]
    public class PersonalCenterTests : IDisposable
    {
        /// <summary>
        /// The shared collection fixture; its Store is used to read SMS codes and mark orders paid.
        /// </summary>
        private readonly ServerFixture server;

        /// <summary>
        /// One client for the class, used only to fetch an uploaded file back by its returned URL.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();

        public PersonalCenterTests(ServerFixture server) => this.server = server;

        // A test that pays leaves the app-wide VIP flag as the next sign-in would find it for a new user.
        public void Dispose() => AppConfigDataInfo.UserIsVIP = false;

        [Fact]
        public async Task AvatarUploadBecomesTheIconAndTheStageIsKept()
        {
            // SignInNew appends a random suffix to the name, so later steps use user.UserName
            // rather than "pc_avatar".
            var user = await server.SignInNew("pc_avatar");
            // The key PersonalCenterViewModel.ModifyUserHeadImage builds from the user id.
            var id = $"{user.Uid:d9}";
            // The nine digits are split 3/2/2/2, so "000001234" gives
            // data/avatar/000/00/12/34_avatar_big.jpg.
            var saveKey = $"data/avatar/{id.Substring(0, 3)}/{id.Substring(3, 2)}/{id.Substring(5, 2)}/{id.Substring(7, 2)}_avatar_big.jpg";
            // 3000 bytes counting 0 to 255 and wrapping, so a truncated or reordered copy fails
            // the comparison.
            var image = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();

            // An empty stream must yield no URL.
            Assert.Null(await FileService.ServiceInstance.FileUpload(1, saveKey, new MemoryStream()));
            var url = await FileService.ServiceInstance.FileUpload(1, saveKey, new MemoryStream(image));
            Assert.EndsWith(saveKey, url);
            // The URL must serve exactly the bytes that were sent.
            Assert.Equal(image, await http.GetByteArrayAsync(url));

            // The next sign-in brings the new avatar into the user's record.
            await SignIn(user.UserName, "pw1234");
            Assert.Equal(url, AppConfigDataInfo.UserHeadImage);

            // The second call, with -1 and an empty name, must not replace the stage set by the
            // first.
            await UserService.ServiceInstance.SetStudyDifficultLevel(3, "高中英语");
            await UserService.ServiceInstance.SetStudyDifficultLevel(-1, "");
            Assert.Equal(3, (await UserService.ServiceInstance.GetUserStudyDifficultyList()).Data.LevelId);
        }

        [Fact]
        public async Task StageChosenInThePersonalCentreIsTheGradeScreensChoice()
        {
            await server.SignInNew("pc_stage");
            // What SelectedGrade saves for a stage of the centre's list (it first asks wininet, Windows only, whether the network is up).
            var centre = new PersonalCenterViewModel();
            centre.LoadStudyLevelList();
            // Saves the first stage of the centre's list directly, which skips SelectedGrade's
            // network check.
            await UserService.ServiceInstance.SetStudyDifficultLevel(centre.GradeList[0].GradeId, centre.GradeList[0].GradeName);

            var grade = new GradeViewModel();
            // Load reaches the grade screen's loader through reflection, because that loader is
            // not public.
            await Load(grade, "LoadGradeList");
            // The grade screen's current entry must carry id 0, the stage just saved from the
            // centre.
            Assert.Equal(0, grade.GradeList[grade.CurrentGradeIndex].GradeId);
        }

        [Fact]
        public async Task NicknameMobileAndPasswordChangesWithTheirChecks()
        {
            // This user starts with a bound mobile, which the mobile change below replaces.
            await server.SignInNew("pc_account", "13400134000");

            // "student1" is an existing user's name, so taking it is refused.
            Assert.Equal("该昵称已被使用", await UserService.ServiceInstance.ModifyUserName("student1"));
            Assert.Contains("成功", await UserService.ServiceInstance.ModifyUserName("pc_account2"));

            // CheckPassword is a local check: a new password and confirmation that differ are
            // rejected before any request.
            Assert.Equal("两次输入的新密码不一致", ModifyPasswordViewModel.CheckPassword("pw1234", "newpw99", "newpw98"));
            Assert.Equal("当前密码错误", await UserService.ServiceInstance.ModifyUserPassword("wrong1", "newpw99"));
            // From here on the password is newpw99, which the bind and sign-in below must use.
            Assert.Contains("成功", await UserService.ServiceInstance.ModifyUserPassword("pw1234", "newpw99"));

            // Changing the mobile: an SMS code to the new number, then the code and the password (ModifyPhoneViewModel).
            Assert.Equal("200", (await UserService.ServiceInstance.SendValidateCode("13400134001", 4)).Item1);
            // LastCode returns the code the store recorded for this number under "bind".
            var code = server.Store.LastCode("13400134001", "bind");
            // The wrong code is picked so it can never equal the real one: 111111 if the real code
            // is 000000, otherwise 000000.
            Assert.DoesNotContain("成功", await UserService.ServiceInstance.BindUserInfo("13400134001", "newpw99", code == "000000" ? "111111" : "000000", 2, true));
            Assert.Contains("成功", await UserService.ServiceInstance.BindUserInfo("13400134001", "newpw99", code, 2, true));

            // Signing in with both the new name and the new password shows both changes reached
            // the server.
            Assert.True(await new LoginViewModel { UserName = "pc_account2", Password = "newpw99" }.SignIn());
            var row = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            // The local user row holds the mobile encrypted, so it is compared after
            // DecryptString.
            Assert.Equal("13400134001", Common.DecryptString(0, row.UserMobile, false));
        }

        [Fact]
        public async Task OpeningVipNeedsAMobileAndAPaidOrder()
        {
            // SignInNew is given no mobile, so the check below starts false.
            await server.SignInNew("pc_vip");
            var vipInfo = (await UserService.ServiceInstance.GetVIPInfo()).Data;
            Assert.Equal(0, vipInfo.IsVIP);
            Assert.True(vipInfo.VIPDescription.Count > 1);

            // The pay prompt asks for a mobile first.
            Assert.False(await UserService.ServiceInstance.IsBindUserMobile());
            await UserService.ServiceInstance.SendValidateCode("13400134002", 4);
            // A valid code with the wrong password must not bind.
            Assert.DoesNotContain("成功", await UserService.ServiceInstance.BindUserInfo("13400134002", "wrongpw", server.Store.LastCode("13400134002", "bind"), 2));
            Assert.Contains("成功", await UserService.ServiceInstance.BindUserInfo("13400134002", "pw1234", server.Store.LastCode("13400134002", "bind"), 2));
            Assert.True(await UserService.ServiceInstance.IsBindUserMobile());

            // The prompt as ShowOpenVIPPrompt fills it, with the 12-month plan chosen.
            var condition = (await UserService.ServiceInstance.GetVIPPayConditionList()).Data;
            // Filled as the pay prompt fills it: the server's end time becomes Unix time, and the
            // index points at the 12-month plan.
            var info = new PayContentInfo
            {
                PayType = 2,
                EndTime = DateTime.Parse(condition.UserInfo.EndTime).DateTimeToUnixTime(false),
                PriceList = condition.PriceList.ToBindableCollection(),
                SelectedTypeIndex = condition.PriceList.FindIndex(p => p.Months == 12)
            };
            var plan = info.PriceList[info.SelectedTypeIndex];
            var vm = new VIPManagerViewModel();

            // A zero plan id and zero price yield an empty order id.
            Assert.Equal("", (await vm.AlipayOp(0, 0, 2)).Item1);
            var (wxOrder, _, _) = await vm.WeixinPayOp(plan.Id, plan.Price, 2);
            var (orderId, _, _) = await vm.AlipayOp(plan.Id, plan.Price, 2);
            // Two orders for the same plan get different ids.
            Assert.NotEqual(wxOrder, orderId);

            // An unpaid order changes nothing, neither the local flag nor the server's is_vip.
            Assert.False(await vm.CheckPayIsSuccess(orderId, info));
            Assert.False(AppConfigDataInfo.UserIsVIP);
            Assert.Equal(0, (await UserService.ServiceInstance.CheckIsVIP()).Data["is_vip"].ToObject<int>());

            // MarkPaid sets the order to paid in the store, as a completed payment would.
            Assert.True(server.Store.MarkPaid(orderId));
            Assert.True(await vm.CheckPayIsSuccess(orderId, info));
            Assert.True(AppConfigDataInfo.UserIsVIP);
            var row = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            // The local VIPTime must be the old end time plus 12 months, in Unix time.
            Assert.Equal(info.EndTime.UnixTimeToDataTime(false).AddMonths(12).DateTimeToUnixTime(false), row.VIPTime);
            Assert.Equal(1, (await UserService.ServiceInstance.CheckIsVIP()).Data["is_vip"].ToObject<int>());
            // The WeChat order was never paid, so it still reports false after the other order
            // succeeded.
            Assert.False(await vm.CheckPayIsSuccess(wxOrder, info));
        }

        [Fact]
        public async Task PricedCourseIsBoughtWithBeansOrAPaidOrder()
        {
            // 1000 beans is enough for one course at 980 beans and leaves 20, which is too few for
            // a second.
            await server.SignInNew("pc_course", "13400134003", beans: 1000);
            var vm = new VIPManagerViewModel();
            var course = new PayContentInfo { PayType = 1, PayId = 6101, TotalPrice = 98, TotalBeans = 980 };

            var (orderId, _, _) = await vm.AlipayOp(course.PayId, course.TotalPrice, 1);
            // An unpaid order leaves the course unbought.
            Assert.False(await vm.CheckPayIsSuccess(orderId, course));
            Assert.False(await UserService.ServiceInstance.GetCourseBookIsPay(6101));

            Assert.True((await vm.SolnoRoBeansPayOperate(course)).IsSuccess);
            // 1000 − 980 = 20 beans remain.
            Assert.Equal(20, AppConfigDataInfo.UserSolnoRoBeans);
            Assert.True(await UserService.ServiceInstance.GetCourseBookIsPay(6101));
            // Once the course is bought, no new order is issued for it.
            Assert.Equal("", (await vm.AlipayOp(6101, 98, 1)).Item1);

            var other = new PayContentInfo { PayType = 1, PayId = 6102, TotalPrice = 98, TotalBeans = 980 };
            // With 20 beans left, the 980-bean course is refused with the not-enough-beans message
            // and stays unbought.
            Assert.Equal((false, "可可豆不足"), await vm.SolnoRoBeansPayOperate(other));
            Assert.False(await UserService.ServiceInstance.GetCourseBookIsPay(6102));
            (orderId, _, _) = await vm.AlipayOp(other.PayId, other.TotalPrice, 1);
            server.Store.MarkPaid(orderId);
            Assert.True(await vm.CheckPayIsSuccess(orderId, other));
            Assert.True(await UserService.ServiceInstance.GetCourseBookIsPay(6102));
            // Buying courses does not make the user VIP.
            Assert.False(AppConfigDataInfo.UserIsVIP);
        }

        [Fact]
        public async Task DownloadManagerListsQueuedAndFinishedAndFollowsTheQueue()
        {
            await server.SignInNew("pc_download");
            // 200,000 bytes, so the download is large enough to report progress between 0 and 100.
            var audio = Enumerable.Range(0, 200_000).Select(i => (byte)(i % 251)).ToArray();
            var url = await FileService.ServiceInstance.FileUpload(2, "media/pc/801.mp3", new MemoryStream(audio));
            // 801 is queued with a working URL, 802 is queued with a URL the server has no file
            // for, 803 has status -1, and 804 has status 0. The asserts below expect status 1 in
            // the downloading list, -1 in the finished list and 0 in neither.
            await UserDBContext.Instance.AddMultipleEntity(new[]
            {
                new UserAritcleTable { ArticleId = 801, AritcleName = "第一课", ArticleType = 1, DownloadUrl = url, DownloadStatus = 1, LastUpdateTime = 3 },
                new UserAritcleTable { ArticleId = 802, AritcleName = "第二课", ArticleType = 1, DownloadUrl = url + "x", DownloadStatus = 1, LastUpdateTime = 2 },
                new UserAritcleTable { ArticleId = 803, AritcleName = "第三课", ArticleType = 1, DownloadUrl = url, DownloadStatus = -1, LastUpdateTime = 1 },
                new UserAritcleTable { ArticleId = 804, AritcleName = "第四课", ArticleType = 1, DownloadUrl = url, DownloadStatus = 0 }
            });
            // Finished audio files are named by article id under this folder, as 801.mp3 below.
            var audioDir = Path.Combine(AppConfigDataInfo.DownloadDirectory, "Audio");

            var vm = new DownloadManagerViewModel();
            await vm.LoadDownloadList();
            // 801 precedes 802, matching LastUpdateTime 3 before 2.
            Assert.Equal(new[] { 801, 802 }, vm.DownloadingList.Select(p => p.ArticleId));
            Assert.Equal("等待下载", vm.DownloadingList[0].StatusText);
            Assert.Equal(803, Assert.Single(vm.FinishedList).ArticleId);

            // The screen follows the queue as its OnInitialize subscribes it.
            var percents = new List<double>();
            Action<BackgroundFileItem, UpDownProgressEventArgs> progress = (item, e) => percents.Add(e.ProgressPercentage);
            // The handlers are removed in finally, so the app-wide manager stops calling this view
            // model and list in later tests.
            DownloadFileManager.Manager.DownloadProgressed += vm.DownloadProgressed;
            DownloadFileManager.Manager.DownloadCompleted += vm.DownloadCompleted;
            DownloadFileManager.Manager.DownloadProgressed += progress;
            try
            {
                vm.StartAllDownload();
                // Awaiting PlayDownload runs the whole queue that StartAllDownload filled.
                await DownloadFileManager.Manager.PlayDownload();
            }
            finally
            {
                DownloadFileManager.Manager.DownloadProgressed -= vm.DownloadProgressed;
                DownloadFileManager.Manager.DownloadCompleted -= vm.DownloadCompleted;
                DownloadFileManager.Manager.DownloadProgressed -= progress;
            }

            // At least one intermediate percentage shows progress was reported during the
            // transfer.
            Assert.Contains(percents, p => p > 0 && p < 100);
            Assert.Equal(new[] { 801, 803 }, vm.FinishedList.Select(p => p.ArticleId));
            Assert.Equal("已下载", vm.FinishedList[0].StatusText);
            Assert.NotEmpty(vm.FinishedList[0].FileSizeText);
            // 802's bad URL leaves it in the downloading list marked as failed.
            Assert.Equal("下载失败", Assert.Single(vm.DownloadingList).StatusText);
            // The finished file is kept encrypted, as the players decrypt it.
            var plain = Path.Combine(Path.GetTempPath(), $"pc_download_{Guid.NewGuid():N}.mp3");
            await Common.DecryptFile(Path.Combine(audioDir, "801.mp3"), plain);
            Assert.Equal(audio, File.ReadAllBytes(plain));
            File.Delete(plain);
        }

        [Fact]
        public async Task ManualSyncKeepsTheCollectedVideoTopics()
        {
            await server.SignInNew("pc_sync");
            var vm = new PersonalCenterViewModel();
            // Collected offline: two albums and one the server does not know, which it drops.
            await vm.SaveContentInfo(new List<CourseTopicSyncItemInfo>
            {
                new CourseTopicSyncItemInfo { TopicId = 301, OperateStatus = 0 },
                new CourseTopicSyncItemInfo { TopicId = 303, OperateStatus = 0 },
                new CourseTopicSyncItemInfo { TopicId = 399, OperateStatus = 0 }
            }, "VideoCourseSyncLog");

            await vm.SyncVideoCourseDataInfo();
            var topics = await UserDBContext.Instance.GetEntityListByWhere<CourseTopicInfoTable>(p => p.IsCollect);
            // 399 is dropped; OrderBy makes the check independent of row order.
            Assert.Equal(new[] { 301, 303 }, topics.Select(p => p.TopicId).OrderBy(p => p));
            // The sync log is cleared once it has been sent.
            Assert.Null(await vm.GetContentInfo<List<CourseTopicSyncItemInfo>>("VideoCourseSyncLog"));
        }

        [Fact]
        public async Task BeansBuyALifetimePlanThatTheLocalRecordKeepsAsMinusOne()
        {
            // 6000 beans; the lifetime plan takes 5000, leaving the 1000 checked below.
            await server.SignInNew("pc_lifetime", beans: 6000);
            var vm = new VIPManagerViewModel();
            var plans = (await UserService.ServiceInstance.GetVIPPayConditionList()).Data.PriceList.ToBindableCollection();
            // Months == 0 selects the lifetime plan.
            var info = new PayContentInfo { PayType = 2, PriceList = plans, SelectedTypeIndex = plans.FindIndex(p => p.Months == 0) };

            // Without a price list, no plan is chosen and the purchase is refused.
            Assert.Equal((false, "请选择会员套餐"), await vm.SolnoRoBeansPayOperate(new PayContentInfo { PayType = 2 }));
            Assert.True((await vm.SolnoRoBeansPayOperate(info)).IsSuccess);
            Assert.Equal(1000, AppConfigDataInfo.UserSolnoRoBeans);
            var row = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            Assert.Equal(-1, row.VIPTime);
            // The server reports the lifetime end as -1, the same value as the local record.
            Assert.Equal(-1L, (await UserService.ServiceInstance.CheckIsVIP()).Data["end_time"].ToObject<long>());

            // Another plan is more than the beans left.
            info.SelectedTypeIndex = plans.FindIndex(p => p.Months == 12);
            // The 12-month plan costs more than the 1000 beans left.
            Assert.Equal((false, "可可豆不足"), await vm.SolnoRoBeansPayOperate(info));
        }
    }
}
