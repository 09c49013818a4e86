/*
 * Checks that the port name and baud rate written by Save are read back by Load into a separate
 * SearchConfig instance.
 */
using Xunit;

namespace ZigBeeExplorer.Tests
{
    public class SearchConfigTests
    {
        [Fact]
        public void SavedPortAndBaudLoadInANewObject()
        {
            SearchConfig config = new SearchConfig();
            config.PortName1 = "/tmp/zigbee-test";
            config.Baudrate1 = 115200;
            config.Save();

            // This is a fresh object, so the values can only come from what Save stored.
            SearchConfig loaded = new SearchConfig();
            loaded.Load();

            Assert.Equal("/tmp/zigbee-test", loaded.PortName1);
            Assert.Equal(115200, loaded.Baudrate1);
        }
    }
}
