using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.DatecsCashRegisterPlugin;
using Xunit;

namespace DatecsCashRegisterPlugin.Tests
{
    public class PluginTests
    {
        [Fact]
        public void StartRegistersEverythingAndDisposeUnregistersIt()
        {
            var front = new FrontHost();
            var plugin = new DatecsCashRegisterDriverPlugin();
            Assert.Single(front.CashRegisterFactories);
            plugin.Dispose();
            Assert.Empty(front.CashRegisterFactories);
        }
    }
}
