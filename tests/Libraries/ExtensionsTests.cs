/*
 * Checks the shared extension methods and the clock service: end of day for DateTime and
 * DateTimeOffset, the future-date test, enum descriptions, a Distinct that keeps one chosen item
 * per group, and a service that reads its clock on each call.
 */
using System;
using System.ComponentModel;
using System.Linq;
using PririVo.Tricks.Extensions;
using PririVo.Tricks.Extensions.Services;
using Xunit;

namespace Tests.Libraries
{
    public class ExtensionsTests
    {
        /// <summary>
        /// One member has a Description attribute and one has none, so both outcomes of
        /// GetDescription can be checked.
        /// </summary>
        private enum Sample
        {
            [Description("First one")] First,
            Second
        }

        [Fact]
        public void EndOfDayIsTheLastSecondAndKeepsTheOffset()
        {
            // The end of day is 23:59:59 with no fraction of a second, and on a DateTimeOffset the
            // +02:00 offset is kept.
            Assert.Equal(new DateTime(2024, 1, 5, 23, 59, 59), new DateTime(2024, 1, 5, 8, 0, 0).GetEndOfDay());
            var end = new DateTimeOffset(2024, 1, 5, 8, 0, 0, TimeSpan.FromHours(2)).GetEndOfDay();
            Assert.Equal(new DateTimeOffset(2024, 1, 5, 23, 59, 59, TimeSpan.FromHours(2)), end);
            Assert.Equal(TimeSpan.FromHours(2), end.Offset);
        }

        [Fact]
        public void OnlyDatesAfterTodayAreFuture()
        {
            // Today's UTC date, with the kind Unspecified, is not future, and tomorrow is.
            Assert.False(DateTime.SpecifyKind(DateTime.UtcNow.Date, DateTimeKind.Unspecified).IsFutureDate());
            Assert.True(DateTime.UtcNow.Date.AddDays(1).IsFutureDate());
        }

        [Fact]
        public void DescriptionComesFromTheAttributeOrIsNull()
        {
            Assert.Equal("First one", Sample.First.GetDescription());
            Assert.Null(Sample.Second.GetDescription());
            // A value with no enum member, such as 7, also gives null.
            Assert.Null(((Sample)7).GetDescription());
        }

        [Fact]
        public void DistinctKeepsOneChosenItemOfEachGroupInOrder()
        {
            var items = new[] { "b1", "a1", "b3", "a2", "c1" };

            // Items are grouped by first letter, and the merge keeps the ordinally greater item:
            // b1 and b3 give b3, a1 and a2 give a2. Groups stay in the order their first items
            // appeared, so the result is b, a, c.
            var distinct = items.Distinct((x, y) => x[0] == y[0], (x, y) => string.CompareOrdinal(x, y) >= 0 ? x : y).ToList();

            Assert.Equal(new[] { "b3", "a2", "c1" }, distinct);
        }

        [Fact]
        public void DateTimeServiceReadsItsClockEachTime()
        {
            var now = new DateTimeOffset(2024, 1, 5, 0, 0, 0, TimeSpan.Zero);
            // The lambda captures the variable now, so moving it a day changes what the next
            // UtcNow returns.
            var service = new DateTimeService(() => now);
            Assert.Equal(now, service.UtcNow);
            now = now.AddDays(1);
            Assert.Equal(now, service.UtcNow);
        }
    }
}
