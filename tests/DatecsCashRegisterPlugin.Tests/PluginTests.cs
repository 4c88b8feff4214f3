/*
 * Checks that the plug-in, constructed by TestHost, sends a start notification and registers its
 * cheque task processor and both order buttons, that Dispose removes these and its factories
 * again, and that a culture change from the front reaches the current thread.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using Brarovo.Front.Api.DatecsCashRegisterPlugin;
using Xunit;

namespace DatecsCashRegisterPlugin.Tests
{
    /// <summary>The plug-in's start, stop and culture change.</summary>
    public class PluginTests : TestHost
    {
        [Fact]
        public void StartRegistersEverythingAndDisposeUnregistersIt()
        {
            Assert.Contains(Front.Messages, m => m.StartsWith("[notification]"));
            Assert.Single(Front.ChequeTaskProcessors);
            Assert.Single(Front.ClosedOrderButtons);
            Assert.Single(Front.PastOrderButtons);

            // TestHost.Dispose disposes the plug-in again after this test, so a second Dispose
            // must not throw.
            Plugin.Dispose();

            Assert.Empty(Front.CashRegisterFactories);
            Assert.Empty(Front.ChequeTaskProcessors);
            Assert.Empty(Front.ClosedOrderButtons);
            Assert.Empty(Front.PastOrderButtons);
        }

        [Fact]
        public void CultureChangeSetsTheThreadCultures()
        {
            var before = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The first culture is set as the thread's formatting culture and the second as
                // its UI culture.
                Front.ChangeCulture(new CultureInfo("bg-BG"), new CultureInfo("en-US"));

                Assert.Equal("bg-BG", Thread.CurrentThread.CurrentCulture.Name);
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                // Both cultures and the process defaults are restored so later tests on this
                // thread do not run under the changed cultures.
                Thread.CurrentThread.CurrentCulture = before;
                Thread.CurrentThread.CurrentUICulture = before;
                CultureInfo.DefaultThreadCurrentCulture = null;
                CultureInfo.DefaultThreadCurrentUICulture = null;
            }
        }
    }
}
