/*
 * Checks that `Abort` stops a running `ThreadWorker` and raises `ThreadEnd`.
 */
namespace Obrovio.Common.Tests;

public class ThreadWorkerTests
{
    [Fact]
    public void AbortEndsTheRunningThread()
    {
        int runs = 0;
        using var ended = new ManualResetEventSlim();
        var worker = new ThreadWorker(TimeSpan.FromMilliseconds(10), () => Interlocked.Increment(ref runs));
        worker.ThreadEnd += (s, e) => ended.Set();

        worker.Start(true);
        // Waits up to 5 s for at least two runs. After abort, the count must stay unchanged for
        // 300 ms.
        SpinWait.SpinUntil(() => Volatile.Read(ref runs) >= 2, TimeSpan.FromSeconds(5));
        worker.Abort();

        Assert.True(runs >= 2);
        Assert.True(ended.Wait(TimeSpan.FromSeconds(5)));
        int after = Volatile.Read(ref runs);
        Thread.Sleep(300);
        Assert.Equal(after, Volatile.Read(ref runs));
    }
}
