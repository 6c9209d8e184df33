/*
 * Debounce records call times under a lock and starts one background loop per burst of calls. The
 * loop sleeps until the earlier of the last call plus the delay and the first call plus the
 * window, recomputing each time because later calls move the first of these bounds. It then clears
 * the flag and runs the action if the condition holds.
 */
using System;
using System.Threading.Tasks;

namespace Mind.Tricks.Excel.DataStreaming
{
    /// <summary>
    /// Runs an action once Debounce calls have stopped for the delay, or once the debounce window
    /// since the first waiting call has passed, whichever comes first; the action runs only while
    /// the condition holds.
    /// </summary>
    public class Debouncer
    {
        private readonly Func<Task> _action;
        private readonly Func<bool> _condition;
        private readonly TimeSpan _delay;
        private readonly TimeSpan _window;
        private readonly object _sync = new object();
        private DateTime _firstCall;
        private DateTime _lastCall;
        private bool _scheduled;

        public Debouncer(Func<Task> action, Func<bool> condition, int delayMilliseconds, int debounceMilliseconds)
        {
            _action = action;
            _condition = condition;
            _delay = TimeSpan.FromMilliseconds(delayMilliseconds);
            _window = TimeSpan.FromMilliseconds(debounceMilliseconds);
        }

        public void Debounce()
        {
            lock (_sync)
            {
                _lastCall = DateTime.UtcNow;
                if (_scheduled)
                {
                    return;
                }
                _firstCall = _lastCall;
                _scheduled = true;
            }
            Task.Run(RunWhenDueAsync);
        }

        private async Task RunWhenDueAsync()
        {
            while (true)
            {
                TimeSpan wait;
                lock (_sync)
                {
                    // With a delay of 50 and a window of 500, calls at 0, 30 and 60 ms are due at
                    // 110; calls every 30 ms without a break are due at 500.
                    var due = new DateTime(Math.Min((_lastCall + _delay).Ticks, (_firstCall + _window).Ticks));
                    wait = due - DateTime.UtcNow;
                    if (wait <= TimeSpan.Zero)
                    {
                        // Clearing the flag inside the lock, before the action runs, lets a call
                        // that arrives during the action schedule a new run instead of being lost.
                        _scheduled = false;
                        break;
                    }
                }
                await Task.Delay(wait);
            }

            if (_condition())
            {
                await _action();
            }
        }
    }
}
