using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using PrileLia;
using PrileLia.police;
using Xunit;

namespace Tests
{
    // The local HTTP API as MainWindow starts it, on its own port.
    public sealed class HttpApi : IDisposable
    {
        /// <summary>
        /// Port 10826 is also hard-coded in Send, so change both together.
        /// </summary>
        private readonly SimpleHttpServer _server = new SimpleHttpServer(10826);

        public HttpApi()
        {
            _server.Start();
        }

        public string Send(HttpMethod method, string action, string body = null)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(method, "http://127.0.0.1:10826/" + action);
                // The server copies this value into Access-Control-Allow-Origin.
                request.Headers.Add("Origin", "http://localhost");
                if (body != null) request.Content = new StringContent(body, Encoding.UTF8);
                // This blocks until the whole response body has been read.
                return client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            }
        }

        public void Dispose()
        {
            _server.Stop();
        }
    }

    public class HardwareComponentTests : IClassFixture<HttpApi>
    {
        private readonly HttpApi _api;

        public HardwareComponentTests(HttpApi api)
        {
            _api = api;
        }

        [Fact]
        public void PostedActionIsAnsweredByLockerAdapter()
        {
            var answer = JObject.Parse(_api.Send(HttpMethod.Post, "readCard", "{\"room\":\"8101\"}"));
            Assert.Equal("200", (string) answer["sysCall"]);
            Assert.Equal("readCard", (string) answer["msg"]);
            Assert.Equal("8101", (string) answer["data"]["room"]);
        }

        [Fact]
        public void GetIsEmptyAndUnreadableBodyIs502()
        {
            Assert.Equal("", _api.Send(HttpMethod.Get, "readCard"));
            // A body that is not JSON ends in the 502 reply rather than a failed request.
            Assert.Equal("502", (string) JObject.Parse(_api.Send(HttpMethod.Post, "readCard", "room=8101"))["sysCall"]);
        }

        // In a child process, while this one holds the port.
        [Fact]
        public void PortInUseDoesNotCrash() => ProgramFolder.Run(() =>
        {
            var second = new SimpleHttpServer(10826);
            second.Start();
            // The second server's thread must end by itself after its listener fails to start, and
            // not take the process down.
            ProgramFolder.WaitFor(() => second.IsRunning() ? null : "");
        });

        [Fact]
        public void MeituanOrderNeedsHotelCodeAndOta()
        {
            Assert.Equal("酒店基础信息不对", _api.Send(HttpMethod.Post, "meituan", "{}"));
            // A hotel token is "JTEENS" followed by the hotel code, AES-encrypted.
            WithHotelToken(EncryptUtil.AesEncrypt("JTEENS" + "H0001"), () =>
            {
                Validate.SetOtaEnable(false);
                Assert.Equal("您没有开通 OTA 对接服务", _api.Send(HttpMethod.Post, "meituan", "{}"));
            });
        }

        [Fact]
        public void HotelTokenMustDecryptToJteens()
        {
            WithHotelToken(EncryptUtil.AesEncrypt("JTEENS" + "H0001"), () => Assert.Equal("H0001", Validate.GetHotelCode()));
            // Any other prefix yields no hotel code.
            WithHotelToken(EncryptUtil.AesEncrypt("OTHERS" + "H0001"), () => Assert.Null(Validate.GetHotelCode()));
            Assert.False(Validate.IsHotelToken("not a token"));
            Assert.False(Validate.IsHotelToken());
        }

        [Fact]
        public void PoliceMessageIsHandedToItsDriver()
        {
            var answer = Traced(() => new PoliceConnectService().OnTextFrame("{\"guest\":\"张三\"}"));
            Assert.Equal("PoliceConnect", (string) answer["msg"]);
            Assert.Equal("张三", (string) answer["data"]["guest"]);
        }

        [Fact]
        public void RoomStateIsHandedToItsDriver()
        {
            var answer = Traced(() => new ThirdProductService().OnTextFrame("{\"room\":\"8101\",\"state\":1}"));
            Assert.Equal("KeKong", (string) answer["msg"]);
            Assert.Equal("8101", (string) answer["data"]["room"]);
        }

        // Only a test writes a hotel code, and it removes it afterwards.
        private static void WithHotelToken(string token, Action test)
        {
            // The finally block removes the value even when an assertion inside fails, so later
            // tests start without a hotel code.
            Config.RegConfig.WriteValue("common", "hotel", token);
            try
            {
                test();
            }
            finally
            {
                Config.RegConfig.DeleteValue("common", "hotel");
            }
        }

        private static JObject Traced(Action action)
        {
            var trace = new StringBuilder();
            var listener = new TextWriterTraceListener(new System.IO.StringWriter(trace));
            // OnTextFrame returns nothing, so its result is read from Trace output.
            Trace.Listeners.Add(listener);
            try
            {
                action();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // The captured trace must be exactly one JSON object, so nothing else may write to
            // Trace during the action.
            return JObject.Parse(trace.ToString());
        }
    }
}
