using System.Threading;
using ExcelDna.Integration;

namespace Mind.Tricks.Excel.DataStreaming
{
    /// <summary>
    /// Counts the requests queued and not yet dequeued, and those awaiting a response, and shows
    /// them in the status bar; the status bar is cleared once every queued request has been dequeued.
    /// </summary>
    internal static class ProgressMessageController
    {
        private static int s_queued;
        private static int s_inProgress;

        public static void NotifyQueued()
        {
            Interlocked.Increment(ref s_queued);
            ShowProgress();
        }

        public static void NotifyAwaiting()
        {
            Interlocked.Increment(ref s_inProgress);
            ShowProgress();
        }

        public static void NotifyReceived()
        {
            Interlocked.Decrement(ref s_inProgress);
            ShowProgress();
        }

        public static void NotifyDequeued()
        {
            Interlocked.Decrement(ref s_queued);
            ShowProgress();
        }

        private static void ShowProgress()
        {
            var message = s_queued == 0 ? null : CommonValues.Messages.Info.GettingData(s_queued, s_inProgress);
            ExcelAsyncUtil.QueueAsMacro(() => XlCall.Excel(XlCall.xlcMessage, message != null, message));
        }
    }
}
