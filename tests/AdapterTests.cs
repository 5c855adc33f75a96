/*
 * Checks that AdapterFunctions.net_adapters returns 0 and reports exactly the Ethernet interfaces
 * that .NET's NetworkInterface API sees, each name once, with a description that starts with
 * "(<description>)" and ends in ") CONNECTED" exactly when the interface is Up.
 */
using System.Linq;
using System.Net.NetworkInformation;
using AdaptersDll;
using Xunit;

namespace OblaRa.Tests
{
    public class AdapterTests
    {
        [Fact]
        public void NetAdaptersListsEachWiredAdapterOnceWithItsState()
        {
            var result = AdapterFunctions.net_adapters(out var names, out var count, out var descriptions);

            Assert.Equal(0, result);
            Assert.Equal(count, names.Length);
            Assert.Equal(count, descriptions.Length);
            var wired = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet).ToList();
            Assert.Equal(wired.Count, count);
            foreach (var adapter in wired)
            {
                // Names and descriptions are parallel arrays, so the name's index also picks out
                // that adapter's description.
                var index = System.Array.IndexOf(names, adapter.Name);
                Assert.True(index >= 0, adapter.Name);
                Assert.Single(names, adapter.Name);
                // Compared both ways: an Up adapter must have the suffix, and any other adapter
                // must lack it.
                Assert.Equal(adapter.OperationalStatus == OperationalStatus.Up, descriptions[index].EndsWith(") CONNECTED"));
                Assert.StartsWith("(" + adapter.Description + ")", descriptions[index]);
            }
        }
    }
}
