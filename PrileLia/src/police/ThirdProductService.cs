using System.Diagnostics;

namespace PrileLia.police
{
    // 客控对接: 把房态消息交给驱动更新程序安装的 KeKong 驱动
    public class ThirdProductService
    {
        /// <summary>
        /// The frame is passed unchanged, and the answer is only traced.
        /// </summary>
        public void OnTextFrame(string frame)
        {
            Trace.WriteLine(LockerAdapter.LockerAdapter.DoAction("KeKong", frame));
        }
    }
}
