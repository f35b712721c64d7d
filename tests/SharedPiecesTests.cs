using System;
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Common;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using Xunit;

namespace VALSAFEN.Tests
{
    public class SharedPiecesTests
    {
        // The buffered logger of 045 with a flush that keeps the lines in memory.
        private sealed class MemoryLog : BufferedLogger
        {
            public readonly List<Tuple<LogLevel, string>> Lines = new List<Tuple<LogLevel, string>>();

            public MemoryLog(LogLevel level) : base(level, 50)
            {
            }

            protected override void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> messages)
            {
                while (messages.Count > 0)
                {
                    var m = messages.Dequeue();
                    Lines.Add(Tuple.Create(m.Item1, m.Item2));
                }
            }
        }

        // 012: nested operations: the inner one hangs under the outer, logs its start and finish
        // with the chain of ids, and hands "current" back to the outer when it ends.
        [Fact]
        public void NestedOperationsChainAndReportStartAndFinish()
        {
            var log = new MemoryLog(LogLevel.Full);
            using (var outer = new Operation("Backup", log: log))
            {
                using (var inner = new Operation("Upload", 3, log: log))
                {
                    Assert.Same(outer, inner.Parent);
                    Assert.Same(inner, Operation.Current);
                }
                Assert.Same(outer, Operation.Current);

                var texts = log.Lines.Select(l => l.Item2).ToList();
                Assert.Contains(texts, t => t.Contains("Upload x3") && t.Contains("blockOpened") && t.Contains("<< [" + outer.Id + "]"));
                Assert.Contains(texts, t => t.Contains("Upload x3") && t.Contains("blockClosed"));
                Assert.All(log.Lines, l => Assert.Equal(LogLevel.Info, l.Item1));
            }
        }

        // 012: an error reported through an operation goes to its log at Error level with the
        // whole exception chain; an operation that was never published publishes its start first.
        [Fact]
        public void OperationErrorCarriesTheExceptionChainAfterItsStart()
        {
            var log = new MemoryLog(LogLevel.Full);
            using (var op = new Operation("Restore", log: log, delayedPublish: true))
            {
                Assert.Empty(log.Lines);
                op.Error(new InvalidOperationException("Restore failed", new TimeoutException("Server did not answer")), "Restoring {0}", "C:\\data");

                Assert.Equal(LogLevel.Info, log.Lines.First().Item1);
                Assert.Contains("Restore", log.Lines.First().Item2);
                var error = log.Lines.Single(l => l.Item1 == LogLevel.Error).Item2;
                Assert.Contains("Restoring C:\\data", error);
                Assert.Contains("Restore failed", error);
                Assert.Contains("Server did not answer", error);

                // Braces in an exception's text, such as a server's JSON answer, are logged as they are.
                op.Error(new InvalidOperationException("Server answered {\"error\":\"busy\"}"), "Restoring {0}", "C:\\data");
                Assert.Contains(log.Lines, l => l.Item1 == LogLevel.Error && l.Item2.Contains("Restoring C:\\data") && l.Item2.Contains("Server answered {\"error\":\"busy\"}"));
            }
        }

        // Log levels: lower levels are held back and only written, as context, with the next
        // message the level lets through; Write maps each level onto its method.
        [Fact]
        public void LogLevelsFilterAndKeepContext()
        {
            var log = new MemoryLog(LogLevel.Warn);
            Assert.False(log.IsInfoEnabled);
            Assert.True(log.IsWarnEnabled);
            Assert.True(log.IsErrorEnabled);

            log.Write(LogLevel.Debug, "checking {0}", "files");
            log.Write(LogLevel.Info, "started");
            Assert.Empty(log.Lines);

            log.Write(LogLevel.Warning, "slow");
            Assert.Equal(new[] { LogLevel.Debug, LogLevel.Info, LogLevel.Warn }, log.Lines.Select(l => l.Item1).ToArray());
            Assert.Equal("checking files", log.Lines[0].Item2);

            log.Write(LogLevel.None, "nothing");
            log.Write(LogLevel.Critical, "stopped");
            Assert.Equal(LogLevel.Fatal, log.Lines.Last().Item1);
            Assert.Equal(4, log.Lines.Count);
        }

        // Guard: each check hands back its value and throws the matching argument exception.
        [Fact]
        public void GuardChecksReturnTheValueOrThrow()
        {
            var session = new object();
            Assert.Same(session, Guard.AgainstNull(session, "session"));
            Assert.Equal("session", Assert.Throws<ArgumentNullException>(() => Guard.AgainstNull((object)null, "session")).ParamName);

            Assert.Equal(" url ", Guard.AgainstNullOrEmpty(" url ", "url"));
            Assert.Throws<ArgumentException>(() => Guard.AgainstNullOrEmpty("   ", "url"));
            Assert.Equal("   ", Guard.AgainstNullOrEmpty("   ", "url", TrimOptions.NoTrim));

            Assert.Equal(5, Guard.AgainstLessOrEqualsZerro(5, "capacity"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.AgainstLessOrEqualsZerro(0, "capacity"));
            Assert.Equal(0L, Guard.AgainstLessZerro(0L, "size"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.AgainstLess(1, 2, "multiplier"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Guard.AgainstLessOrEquals(10000, 10000, "cleanThreshold"));

            Guard.Against(false).With<ArgumentException>("not thrown");
            Assert.Equal("Size can't be negative", Assert.Throws<ArgumentException>(() => Guard.Against(-1 < 0).With<ArgumentException>("Size can't be negative")).Message);
        }
    }
}
