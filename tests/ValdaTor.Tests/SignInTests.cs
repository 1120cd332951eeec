using RaldaVel;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;

namespace ValdaTor.Tests
{
    [Collection("server")]
    public class SignInTests
    {
        private readonly ServerFixture server;

        public SignInTests(ServerFixture server) => this.server = server;

        private static Task<(bool, string)> Login(string user, string password) =>
            UserService.ServiceInstance.UserLogin(new UserLoginPara { Type = 0, UserName = user, Password = password }, false);

        [Fact]
        public async Task PasswordSignInKeepsTheUserAndActivatesItsConfig()
        {
            Assert.Equal((true, "登录成功"), await Login("student1", "pass123"));

            var dbFile = Path.Combine(AppContext.BaseDirectory, "AllUser", "1001", "EnglishUserData");
            Assert.True(File.Exists(dbFile));
            var user = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == 1001);
            Assert.Equal("student1", user.UserName);
            Assert.Equal("13800138000", QuaroDor.Common.DecryptString(0, user.UserMobile, false));
            var config = await AppDBContext.Instance.GetEntityListByWhere<AppConfigTable>(p => p.IsActivate);
            Assert.Equal(1001, Assert.Single(config).UserId);
        }

        [Fact]
        public async Task WrongPasswordOrUnknownUserAnswersTheServersMessage()
        {
            var (ok, msg) = await Login("student1", "wrong");
            Assert.False(ok);
            Assert.Equal("用户名或密码错误", msg);

            (ok, msg) = await Login("nobody", "pass123");
            Assert.False(ok);
            Assert.Equal("用户不存在", msg);
        }

        [Fact]
        public async Task MobileSignInNeedsTheSmsCode()
        {
            var (code, _) = await UserService.ServiceInstance.SendValidateCode("13900139000", 2);
            Assert.Equal("200", code);
            var sms = server.Store.LastCode("13900139000", "login");

            var para = new UserLoginPara { Type = 3, Mobile = "13900139000", LoginCode = sms == "000000" ? "111111" : "000000" };
            Assert.False((await UserService.ServiceInstance.UserLogin(para, false)).Item1);

            (code, _) = await UserService.ServiceInstance.SendValidateCode("13900139000", 2);
            sms = server.Store.LastCode("13900139000", "login");
            para = new UserLoginPara { Type = 3, Mobile = "13900139000", LoginCode = sms };
            Assert.Equal((true, "登录成功"), await UserService.ServiceInstance.UserLogin(para, false));
            Assert.NotNull(await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == 1002));
        }

        [Fact]
        public async Task RegisterThenSignInWithTheNewPassword()
        {
            const string mobile = "13700137000";
            Assert.Equal("200", (await UserService.ServiceInstance.SendValidateCode(mobile, 1)).Item1);
            var (ok, msg) = await UserService.ServiceInstance.UserRegister(mobile, server.Store.LastCode(mobile, "register"), "newpass1");
            Assert.True(ok, msg);

            Assert.True((await Login(mobile, "newpass1")).Item1);
            // A registered mobile can't register again.
            Assert.NotEqual("200", (await UserService.ServiceInstance.SendValidateCode(mobile, 1)).Item1);
        }

        [Fact]
        public async Task RetrievePasswordResetsIt()
        {
            const string mobile = "13600136000";
            server.Store.AddUser("student9", "oldpass9", mobile);
            Assert.Equal("200", (await UserService.ServiceInstance.SendValidateCode(mobile, 3)).Item1);

            var wrong = await UserService.ServiceInstance.RetrievePasswordResetting(new RetrievePasswordPara { Mobile = mobile, MobileCode = "x", Password = "newpass9", Flag = "2" });
            Assert.Contains("验证码", wrong);
            var msg = await UserService.ServiceInstance.RetrievePasswordResetting(new RetrievePasswordPara { Mobile = mobile, MobileCode = server.Store.LastCode(mobile, "forget"), Password = "newpass9", Flag = "2" });
            Assert.Contains("成功", msg);

            Assert.True((await Login("student9", "newpass9")).Item1);
            Assert.False((await Login("student9", "oldpass9")).Item1);
        }
    }
}
