/*
 * Checks start-up and the account screens against the server fixture: the IoC registrations the
 * view models resolve, sign-in by password and by SMS code, registration, grade choice and
 * password retrieval. Each test drives a LoginViewModel, GradeViewModel or UserService call, then
 * checks the global AppConfigDataInfo, the local user table or the server's reply.
 */
using Caliburn.Micro;
using QuaroDor;
using RaldaVel;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;
using ValdaTor.ViewModels;

namespace ValdaTor.Tests
{
    [Collection("server")]
    public class StartTests
    {
        private readonly ServerFixture server;

        public StartTests(ServerFixture server) => this.server = server;

        [Fact]
        public void RegistrationsGiveWhatTheViewModelsAskFor()
        {
            Assert.IsType<WindowManager>(IoC.Get<IWindowManager>());
            // The event aggregator resolves to one shared object each time.
            Assert.Same(IoC.Get<IEventAggregator>(), IoC.Get<IEventAggregator>());
            Assert.NotNull(IoC.Get<Serilog.ILogger>());
            // GetAll returns every registered mapping, and the user mappings must include
            // UserInfoTable.
            Assert.Contains(IoC.GetAll<IUserTableMapping>(), p => p is UserInfoTable);
            Assert.Contains(IoC.GetAll<IAppTableMapping>(), p => p is AppConfigTable);
        }

        [Fact]
        public async Task SignInScreenShowsTheServersMessageThenLoadsTheUser()
        {
            var login = new LoginViewModel { UserName = "student1", Password = "bad" };
            Assert.False(await login.SignIn());
            // A wrong password returns false and shows the server's message.
            Assert.Equal("用户名或密码错误", login.ErrorText);

            login.Password = "pass123";
            Assert.True(await login.SignIn());
            // 1001 is student1's id, so a success loads that user into the config.
            Assert.Equal(1001, AppConfigDataInfo.UserId);
            // This user has no grade yet and must choose one.
            Assert.True(login.IsNeedSelectGrade);
        }

        [Fact]
        public async Task SignInScreenBySmsCodeAndRegister()
        {
            var login = new LoginViewModel { IsCodeLogin = true, Mobile = "1390013900" };
            // A ten-digit mobile is refused, and the eleven-digit one below is accepted.
            Assert.False(await login.SendLoginCode());
            login.Mobile = "13900139000";
            Assert.True(await login.SendLoginCode());
            // LastCode reads the code the store issued for that number and purpose.
            login.LoginCode = server.Store.LastCode("13900139000", "login");
            Assert.True(await login.SignIn());
            Assert.Equal(1002, AppConfigDataInfo.UserId);

            var register = new LoginViewModel { RegisterMobile = "13500135000" };
            Assert.True(await register.SendRegisterCode());
            register.RegisterCode = server.Store.LastCode("13500135000", "register");
            register.RegisterPassword = "123";
            Assert.False(await register.Register());
            register.RegisterPassword = "reg12345";
            Assert.True(await register.Register());
            // After registering, the new user is signed in: the config's id equals the request
            // UID.
            Assert.Equal(ServiceReqInfo.RequestUID, AppConfigDataInfo.UserId);
        }

        [Fact]
        public async Task GradeChoiceReachesTheUsersRecord()
        {
            Assert.True(await new LoginViewModel { UserName = "student1", Password = "pass123" }.SignIn());
            var levels = await UserService.ServiceInstance.GetLevelDataInfo(0, true);
            var grade = new GradeViewModel
            {
                GradeList = levels.Data.LevelList.Select(p => new GradeLevelInfo { GradeId = p.LevelId }).ToBindableCollection(),
                CurrentGradeIndex = -1
            };
            // Index -1 means nothing chosen, so saving fails.
            Assert.False(await grade.SaveGradeChoice());

            // Index 2 picks the third level, whose LevelId the assertions expect to be 2.
            grade.CurrentGradeIndex = 2;
            Assert.True(await grade.SaveGradeChoice());
            Assert.Equal(2, AppConfigDataInfo.UserGradeId);
            // The grade is written to the local user record as well as to the server.
            Assert.Equal(2, (await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == 1001)).UserGradeId);
            Assert.Equal(2, (await UserService.ServiceInstance.GetLevelDataInfo(0)).Data.UserLevelInfo.LevelId);
        }

        [Fact]
        public async Task RetrievePasswordResetsIt()
        {
            const string mobile = "13600136000";
            server.Store.AddUser("student9", "oldpass9", mobile);
            // Type 3 sends a reset code, which the store files under "forget".
            Assert.Equal("200", (await UserService.ServiceInstance.SendValidateCode(mobile, 3)).Item1);

            var wrong = await UserService.ServiceInstance.RetrievePasswordResetting(new RetrievePasswordPara { Mobile = mobile, MobileCode = "x", Password = "newpass9", Flag = "2" });
            // The wrong code "x" is answered with a message about the verification code.
            Assert.Contains("验证码", wrong);
            var msg = await UserService.ServiceInstance.RetrievePasswordResetting(new RetrievePasswordPara { Mobile = mobile, MobileCode = server.Store.LastCode(mobile, "forget"), Password = "newpass9", Flag = "2" });
            Assert.Contains("成功", msg);

            await SignIn("student9", "newpass9");
            // After the reset, the old password no longer signs in.
            Assert.False(await new LoginViewModel { UserName = "student9", Password = "oldpass9" }.SignIn());
        }
    }
}
