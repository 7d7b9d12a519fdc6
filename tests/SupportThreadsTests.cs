/*
 * Checks that Threads.CurrentThread labels the calling thread with its native ID in decimal and in
 * hex, and that CurrentThreadID stays the same on one thread. Another thread is expected to get a
 * different, nonzero ID.
 */
using System.Text.RegularExpressions;
using System.Threading;
using Support;
using Xunit;

namespace Tests
{
    public class SupportThreadsTests
    {
        [Fact]
        public void ThreadLabelShowsTheNativeThreadId()
        {
            Match label = Regex.Match(Threads.CurrentThread, @"^\[.+\] Thread (\d+)\(0x([0-9a-f]+)\)$");
            Assert.True(label.Success, Threads.CurrentThread);
            uint id = Threads.CurrentThreadID;
            Assert.Equal(id.ToString(), label.Groups[1].Value);
            Assert.Equal(id.ToString("x"), label.Groups[2].Value);
            Assert.Equal(id, Threads.CurrentThreadID);

            uint other = 0;
            // The ID is read on the new thread itself, and Join makes that write visible before
            // the asserts.
            Thread thread = new Thread(() => other = Threads.CurrentThreadID);
            thread.Start();
            thread.Join();
            Assert.NotEqual(0u, other);
            Assert.NotEqual(id, other);
        }
    }
}
