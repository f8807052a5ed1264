// Stand-in for the maker's LockerAdapter library, which drives the card encoders and readers (devices that are
// not here). It keeps only the members that PrileLia calls; DoAction answers from the action and the posted JSON.
using System;
using System.Diagnostics;
using System.IO;
using LockerAdapter.mainService.common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LockerAdapter
{
    public static class LockerAdapter
    {
        public static string DoAction(string action, string postData)
        {
            var data = JToken.Parse(postData);
            return new ResponseInfo("200", action, data).toJsonString();
        }
    }

    // 组件日志: 每条跟踪信息带时间写入程序目录下 logs\{name}.log
    public class MyTraceListener : TraceListener
    {
        private readonly string _path;

        public MyTraceListener(string name)
        {
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            Directory.CreateDirectory(dir);
            _path = Path.Combine(dir, name + ".log");
        }

        public override void Write(string message)
        {
            lock (this)
            {
                File.AppendAllText(_path, message);
            }
        }

        public override void WriteLine(string message)
        {
            Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
        }
    }
}

namespace LockerAdapter.mainService.common
{
    public class ResponseInfo
    {
        public ResponseInfo(string sysCall, string msg, object data)
        {
            this.sysCall = sysCall;
            this.msg = msg;
            this.data = data;
        }

        public string sysCall { get; }
        public string msg { get; }
        public object data { get; }

        public string toJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
