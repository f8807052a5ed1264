/*
 * Runs a blocking HTTP listener on its own thread, serving one request at a time on every host
 * name at the given port. Each POST body is read as text and dispatched by the URL path without
 * its leading slash: one action goes to SendOrder and all others to LockerAdapter.DoAction. Every
 * reply goes out with status 200 as UTF-8 JSON content, and unhandled errors become a 502 code
 * inside the body.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using LockerAdapter.mainService.common;

namespace PrileLia
{
    public class SimpleHttpServer
    {
        private readonly int port;
        private HttpListener _listener;
        private Thread _serverThread;

        public SimpleHttpServer(int port)
        {
            this.port = port;
        }

        public void Stop()
        {
            // Uses fields set only by Start and Listen, so Start must have run first; the same
            // holds for IsRunning.
            _serverThread.Abort();
            _listener.Stop();
        }

        public bool IsRunning()
        {
            return _serverThread.IsAlive;
        }

        public void Start()
        {
            try
            {
                _serverThread = new Thread(Listen);
                _serverThread.Start();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                throw;
            }
        }

        private void Listen()
        {
            _listener = new HttpListener();
            // The wildcard prefix covers all host names, which HttpListener normally permits only
            // for an elevated process or with a URL reservation; if Start fails, the thread logs
            // and ends with no server.
            _listener.Prefixes.Add("http://*:" + port + "/");
            try
            {
                _listener.Start();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return;
            }

            while (true)
            {
                try
                {
                    // GetContext blocks until a request arrives; an exception from one request is
                    // logged and the loop goes on to the next.
                    Process(_listener.GetContext());
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                }
            }
        }

        private static void Process(HttpListenerContext context)
        {
            string responseString;
            try
            {
                // Any method other than POST, including an OPTIONS preflight, gets an empty body
                // but still receives the CORS headers below.
                if (context.Request.HttpMethod != HttpMethod.Post.ToString())
                {
                    responseString = "";
                }
                else
                {
                    responseString = DoResponse(context.Request);
                    Trace.WriteLine("返回数据-->    " + responseString + Environment.NewLine + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("发生异常-->    " + e.Message);
                responseString = new ResponseInfo(
                        sysCall: @"502",
                        msg: "发生未知错误," + e.Message,
                        data: null
                    )
                    .toJsonString();
            }

            var buffer = Encoding.UTF8.GetBytes(responseString);
            context.Response.ContentLength64 = buffer.Length;
            context.Response.ContentType = "application/json;charset=UTF-8";
            context.Response.AddHeader(@"Date", DateTime.Now.ToString(@"r"));
            if (HttpMethod.Options.ToString().Equals(context.Request.HttpMethod))
            {
                context.Response.AddHeader(@"Access-Control-Allow-Methods", @"PUT,GET,POST,DELETE,OPTIONS");
                context.Response.AddHeader("Access-Control-Allow-Headers",
                    context.Request.Headers.Get("Access-Control-Request-Headers"));
            }

            // The caller's Origin header is echoed back together with Allow-Credentials, which
            // browsers require instead of a wildcard when credentials are sent.
            context.Response.AddHeader("Access-Control-Allow-Origin", context.Request.Headers.Get("Origin"));
            context.Response.AddHeader("Access-Control-Allow-Credentials", "true");
            // The status is 200 even on error; failures are reported only through the sysCall
            // field of the JSON body.
            context.Response.StatusCode = (int) HttpStatusCode.OK;
            context.Response.OutputStream.Write(buffer, 0, buffer.Length);
            context.Response.OutputStream.Flush();
            context.Response.OutputStream.Close();
        }

        private static string DoResponse(HttpListenerRequest request)
        {
            var urlPath = request.Url.AbsolutePath;
            Trace.WriteLine("请求路径-->    " + urlPath);
            // Drops the leading slash, so a path /abc becomes the action abc.
            var action = urlPath.Substring(1);
            using (var reader = new StreamReader(request.InputStream))
            {
                var postData = reader.ReadToEnd();
                Trace.WriteLine("请求体-->    " + postData);
                if (action != @"meituan")
                {
                    return LockerAdapter.LockerAdapter.DoAction(action, postData);
                }

                try
                {
                    // Order errors are caught here and returned as a plain message string, so they
                    // never reach the 502 handler in Process.
                    return MeituanTools.SendOrder(postData);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    return "订单发送失败";
                }
            }
        }
    }
}
