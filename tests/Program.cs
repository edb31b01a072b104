using System;
using System.Threading;
using Xunit;
using Xunit.Runners;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Waze.Tests
{
    /// <summary>Runs this assembly's tests in-process and prints "N passed, N failed".</summary>
    public static class Program
    {
        public static int Main()
        {
            int passed = 0, failed = 0;
            using (ManualResetEvent finished = new ManualResetEvent(false))
            using (AssemblyRunner runner = AssemblyRunner.WithoutAppDomain(typeof(Program).Assembly.Location))
            {
                runner.OnTestPassed = info => passed++;
                runner.OnTestFailed = info =>
                {
                    failed++;
                    Console.WriteLine("FAIL " + info.TestDisplayName + ": " + info.ExceptionMessage + Environment.NewLine + info.ExceptionStackTrace);
                };
                runner.OnExecutionComplete = info => finished.Set();
                runner.Start(parallel: false);
                finished.WaitOne();
                while (runner.Status != AssemblyRunnerStatus.Idle)
                    Thread.Sleep(50);
            }
            Console.WriteLine(passed + " passed, " + failed + " failed");
            return failed == 0 && passed > 0 ? 0 : 1;
        }
    }
}
