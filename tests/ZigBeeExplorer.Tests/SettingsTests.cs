/*
 * Reads the module's settings in AT and API mode, writes changed values and reads them back. The
 * readers and writers are driven through a ModuleLink. The helpers take the last OnStatusChange as
 * the result and OnProgress as the end, waiting at most 15 s. Further tests show that a read ends
 * even when a reply cannot be used or never comes, and that an AT write rejected by the module
 * ends without reaching status 100.
 */
using System.Threading;
using Xunit;
using ZigBeeOp;
using ZigBeeOp.ZigBee;

namespace ZigBeeExplorer.Tests
{
    /// <summary>
    /// The settings dialog's readers and writers against the module stand-in, wired to the link as
    /// the dialog wires them.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// OnProgress counts as the end of the read. xbee holds the last XBee reported by a status,
        /// or null if none was reported.
        /// </summary>
        private static XBee ReadAT(CommOpCore core)
        {
            PropertyReaderAT reader = new PropertyReaderAT(core);
            core.DataReceived += (s, e) => reader.OnDataReceived(e.Data);
            XBee xbee = null;
            ManualResetEvent done = new ManualResetEvent(false);
            reader.OnStatusChange += (s, e) => xbee = e.XBee;
            reader.OnProgress += (s, e) => done.Set();
            reader.Start();
            Assert.True(done.WaitOne(15000));
            return xbee;
        }

        /// <summary>
        /// This is the same as ReadAT with the API reader. The null result when no status arrives
        /// is what the transparent-mode test relies on.
        /// </summary>
        private static XBee ReadAPI(CommOpCore core)
        {
            PropertyReaderAPI reader = new PropertyReaderAPI(core);
            core.DataReceived += (s, e) => reader.OnDataReceived(e.Data);
            XBee xbee = null;
            ManualResetEvent done = new ManualResetEvent(false);
            reader.OnStatusChange += (s, e) => xbee = e.XBee;
            reader.OnProgress += (s, e) => done.Set();
            reader.Start();
            Assert.True(done.WaitOne(15000));
            return xbee;
        }

        /// <summary>
        /// Starts an AT-mode write that saves to memory; ended is set when the writer reports its
        /// end, succeeded when a status reaches 100.
        /// </summary>
        private static void WriteAT(CommOpCore core, XBee xbee, ManualResetEvent ended, ManualResetEvent succeeded)
        {
            PropertyWriterAT writer = new PropertyWriterAT(core, xbee, true);
            core.DataReceived += (s, e) => writer.OnDataReceived(e.Data);
            writer.OnProgress += (s, e) => ended.Set();
            // Only a status with Progress 100 counts as success. Earlier statuses are ignored.
            writer.OnStatusChange += (s, e) => { if (e.Progress == 100) succeeded.Set(); };
            writer.Start();
        }

        /// <summary>
        /// Makes APICommand's GetIntFromBytes callable from the test.
        /// </summary>
        private class IntReply : APICommand
        {
            public int Read(byte[] reply)
            {
                return GetIntFromBytes(reply);
            }
        }

        [Fact]
        public void AtModeReadsAndWritesTheSettings()
        {
            using (ModuleLink link = new ModuleLink(false, false))
            {
                XBee xbee = ReadAT(link.Core);
                // In AT mode the values come back as the module prints them, without padding. For
                // example, DH is "0" and CH is "C".
                Assert.Equal(new[] { "0", "0", "2001", "BENCH_ROUTER", "22A7", "13A200", "40A0B000", "5E10", "C" },
                    new[] { xbee.DH, xbee.DL, xbee.PanID, xbee.NI, xbee.FirmwareID, xbee.SH, xbee.SL, xbee.MY, xbee.CH });
                Assert.Equal(XBee.emBaudrate.Baud9600, xbee.Baudrate);

                xbee.NI = "NEW_NAME";
                xbee.DH = "13A200";
                xbee.Baudrate = XBee.emBaudrate.Baud115200;
                ManualResetEvent done = new ManualResetEvent(false);
                // The end event is not watched here, so a fresh unused event is passed.
                WriteAT(link.Core, xbee, new ManualResetEvent(false), done);
                Assert.True(done.WaitOne(15000));

                // A fresh read confirms that the written values took effect on the module.
                XBee again = ReadAT(link.Core);
                Assert.Equal("NEW_NAME", again.NI);
                Assert.Equal("13A200", again.DH);
                Assert.Equal(XBee.emBaudrate.Baud115200, again.Baudrate);

                // The module answers ERROR to a DH that is not hex: the write ends without status 100.
                again.DH = "XYZ";
                ManualResetEvent ended = new ManualResetEvent(false), succeeded = new ManualResetEvent(false);
                WriteAT(link.Core, again, ended, succeeded);
                Assert.True(ended.WaitOne(15000));
                // The short wait gives a late status 100 time to arrive before the test concludes
                // it never came.
                Assert.False(succeeded.WaitOne(500));
            }
        }

        [Fact]
        public void ReadsGetPastRepliesTheyCannotUse()
        {
            // A baud rate in hex is no BD code: the AT read leaves it and reads the rest.
            using (ModuleLink link = new ModuleLink(false, false, "BD=1C200\n"))
            {
                XBee xbee = ReadAT(link.Core);
                // These settings are still read even though the BD reply could not be used.
                Assert.Equal(new[] { "BENCH_ROUTER", "5E10", "C" }, new[] { xbee.NI, xbee.MY, xbee.CH });
            }
            // A module in transparent mode answers no frame: the API read times out and still ends.
            using (ModuleLink link = new ModuleLink(false, false))
            {
                // The link is in transparent mode, so no status ever reports an XBee and the
                // result stays null.
                Assert.Null(ReadAPI(link.Core));
            }
            // An integer reply shorter than four bytes.
            Assert.Equal(3, new IntReply().Read(new byte[] { 0x03 }));
        }

        [Fact]
        public void ApiModeReadsAndWritesTheSettings()
        {
            using (ModuleLink link = new ModuleLink(true, false))
            {
                XBee xbee = ReadAPI(link.Core);
                // In API mode the values come back as zero-padded hex. DH, DL, SH and SL have
                // eight digits, PanID has sixteen and CH has two.
                Assert.Equal(new[] { "00000000", "00000000", "0000000000002001", "BENCH_ROUTER", "22A7", "0013A200", "40A0B000", "5E10", "0C" },
                    new[] { xbee.DH, xbee.DL, xbee.PanID, xbee.NI, xbee.FirmwareID, xbee.SH, xbee.SL, xbee.MY, xbee.CH });
                Assert.Equal(XBee.emBaudrate.Baud9600, xbee.Baudrate);

                xbee.NI = "API_NAME";
                xbee.DL = "1234";
                xbee.PanID = "3332";
                PropertyWriterAPI writer = new PropertyWriterAPI(link.Core, xbee, true);
                ManualResetEvent done = new ManualResetEvent(false);
                // The API writer is judged only by reaching status 100.
                writer.OnStatusChange += (s, e) => { if (e.Progress == 100) done.Set(); };
                writer.Start();
                Assert.True(done.WaitOne(15000));

                XBee again = ReadAPI(link.Core);
                Assert.Equal("API_NAME", again.NI);
                // The written "1234" reads back padded to "00001234", and PanID "3332" comes back
                // as sixteen digits.
                Assert.Equal("00001234", again.DL);
                Assert.Equal("0000000000003332", again.PanID);
            }
        }
    }
}
