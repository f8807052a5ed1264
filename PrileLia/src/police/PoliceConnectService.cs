using System.Diagnostics;

namespace PrileLia.police
{
    // 公安对接: 把解密后的公安消息交给驱动更新程序安装的 PoliceConnect 驱动
    public class PoliceConnectService
    {
        /// <summary>
        /// The adapter's answer is only traced, and nothing is returned.
        /// </summary>
        public void OnTextFrame(string frame)
        {
            Trace.WriteLine(LockerAdapter.LockerAdapter.DoAction("PoliceConnect", frame));
        }
    }
}
