using System;
using System.Diagnostics;
using System.IO;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.OnTimeApi.Repository;
using Xunit;

namespace MigrateOnTime.Tests.OnTimeApi
{
    public class ThrottleTests
    {
        /// <summary>
        /// Times mapping posts, which count against the throttle like every call but need no
        /// service.
        /// </summary>
        static TimeSpan TimeCalls(int calls)
        {
            var onTime = new OnTime(new InMemoryRepository()) { Url = "http://127.0.0.1" };
            var watch = Stopwatch.StartNew();
            for (var call = 0; call < calls; call++)
            {
                onTime.PostPriority(new Priority { Id = 1, ExternalId = "p" + call });
            }
            return watch.Elapsed;
        }

        static void TimeTwoCalls()
        {
            AppDomain.CurrentDomain.SetData("elapsed", TimeCalls(2));
        }

        [Fact]
        public void Throttle_KeepsItsDefaultWithoutTheSetting()
        {
            // The tests' config file has no maxApiCallsPerSecond: 25, less a margin of 3, leaves 21
            // calls within a second that go on.
            Assert.True(TimeCalls(21) < TimeSpan.FromSeconds(0.9));
        }

        [Fact]
        public void Throttle_ReadsTheSettingFromTheConfigFile()
        {
            var config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key=\"maxApiCallsPerSecond\" value=\"5\" /></appSettings></configuration>");
            // A domain of its own reads the config file it is given.
            var domain = AppDomain.CreateDomain("throttle", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(TimeTwoCalls);

                // 5 less 3 leaves 2: the second call within a second sleeps.
                Assert.True((TimeSpan)domain.GetData("elapsed") >= TimeSpan.FromSeconds(0.9));
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }
    }
}
