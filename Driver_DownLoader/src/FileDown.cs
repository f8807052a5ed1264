using System;

namespace Driver_DownLoader
{
    /// <summary>
    /// Tracks one download: its source URL, the id that names its temp file, its state, timing and
    /// failure count.
    /// </summary>
    public class FileDown
    {
        public enum FileDownStatus
        {
            Doing,
            Error,
            Finish
        }

        public string Url { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Stays Doing from StartDown until the completion handler sets Error or Finish.
        /// </summary>
        public FileDownStatus Status { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan UseTime { get; set; }
        public int ErrorCount { get; set; }
        public string ErrorMsg { get; set; }
    }
}
