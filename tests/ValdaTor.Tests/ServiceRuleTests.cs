/*
 * Checks two rules of the service layer's requests. Some requests are sent with an encrypted body
 * and an "encode" header of 1, while others go plain. Signed-in calls are refused with a stale
 * session token. The first test points ApiUrl at a capturing app and restores it in finally, so
 * the fixture server is reached again afterwards.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using RaldaVel;
using RenraVex;
using ValdaTor.Server;

namespace ValdaTor.Tests
{
    [Collection("server")]
    public class ServiceRuleTests
    {
        private readonly ServerFixture server;

        public ServiceRuleTests(ServerFixture server) => this.server = server;

        [Fact]
        public async Task FlaggedNamesSendTheirBodyEncoded()
        {
            var seen = new List<(string Name, string Encode, string Body)>();
            await using var capture = WebApplication.CreateBuilder().Build();
            capture.Urls.Add("http://127.0.0.1:0");
            // Records the name, header and body of each post, and answers Code 200 so each call
            // completes.
            capture.MapPost("/api/{name}", async (string name, HttpRequest r) =>
            {
                seen.Add((name, r.Headers["encode"].ToString(), await new StreamReader(r.Body).ReadToEndAsync()));
                return Results.Text("{\"Code\":\"200\"}", "application/json");
            });
            await capture.StartAsync();
            var apiUrl = ServiceReqInfo.ApiUrl;
            ServiceReqInfo.ApiUrl = capture.BaseAddress().TrimEnd('/') + "/api/";
            try
            {
                await UserService.ServiceInstance.SendValidateCode("13800138000", 1);
                await UserService.ServiceInstance.GetUserStudyDifficultyList();
            }
            finally
            {
                ServiceReqInfo.ApiUrl = apiUrl;
            }

            Assert.Equal("customer_sendmsg", seen[0].Name);
            Assert.Equal("1", seen[0].Encode);
            Assert.DoesNotContain("13800138000", seen[0].Body);
            // The encrypted body decrypts to JSON that holds the mobile.
            Assert.Equal("13800138000", JObject.Parse(QuaroDor.Common.DecryptString(0, seen[0].Body, false))["mobile"]);
            Assert.Equal("v9_news_getuserstudylevel", seen[1].Name);
            Assert.Equal("", seen[1].Encode);
            // The second call's encode header is empty and its body is plain "{}".
            Assert.Equal("{}", seen[1].Body);
        }

        [Fact]
        public async Task SignedInCallsNeedTheSessionToken()
        {
            Assert.True((await UserService.ServiceInstance.UserLogin(new UserLoginPara { Type = 0, UserName = "student2", Password = "abc456" }, false)).Item1);
            var token = ServiceReqInfo.RequestToken;
            ServiceReqInfo.RequestToken = "stale";
            Assert.False(await UserService.ServiceInstance.QuitLogoutLogin());
            ServiceReqInfo.RequestToken = token;
            Assert.True(await UserService.ServiceInstance.QuitLogoutLogin());
            // A second logout fails, so the first one ended the session.
            Assert.False(await UserService.ServiceInstance.QuitLogoutLogin());
        }
    }
}
