using System.Threading;
using ExcelDna.Integration;

namespace Mind.Tricks.Excel.DataStreaming
{
    /// <summary>
    /// Counts the requests in flight and shows their progress in the status bar; the counts start
    /// again, and the status bar is cleared, once every queued request has been dequeued.
    /// </summary>
    internal static class ProgressMessageController
    {
        private static int s_inFlight;
        private static int s_queued;
        private static int s_awaiting;
        private static int s_received;

        public static void NotifyQueued()
        {
            Interlocked.Increment(ref s_inFlight);
            Interlocked.Increment(ref s_queued);
            ShowProgress();
        }

        public static void NotifyAwaiting()
        {
            Interlocked.Increment(ref s_awaiting);
            ShowProgress();
        }

        public static void NotifyReceived()
        {
            Interlocked.Increment(ref s_received);
            ShowProgress();
        }

        public static void NotifyDequeued()
        {
            if (Interlocked.Decrement(ref s_inFlight) == 0)
            {
                s_queued = s_awaiting = s_received = 0;
            }
            ShowProgress();
        }

        private static void ShowProgress()
        {
            var message = s_inFlight == 0
                ? null
                : $"{CommonValues.ExcelAddinName}: {s_received} of {s_queued} requests received, {s_awaiting - s_received} awaiting";
            ExcelAsyncUtil.QueueAsMacro(() => XlCall.Excel(XlCall.xlcMessage, message != null, message));
        }
    }
}
