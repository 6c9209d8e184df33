/*
 * Returns the current UTC time through an injected delegate so that tests can use a fixed clock;
 * CreateDefault uses the system clock.
 */
using System;

namespace PririVo.Tricks.Extensions.Services
{
    public class DateTimeService
    {
        private readonly Func<DateTimeOffset> _getUtcNowFunction;

        /// <summary>
        /// The delegate runs on each read, so two reads can differ.
        /// </summary>
        public DateTimeOffset UtcNow => _getUtcNowFunction();

        public DateTimeService(Func<DateTimeOffset> getUtcNowFunction)
        {
            _getUtcNowFunction = getUtcNowFunction;
        }

        public static DateTimeService CreateDefault()
        {
            return new DateTimeService(() => DateTimeOffset.UtcNow);
        }
    }
}
