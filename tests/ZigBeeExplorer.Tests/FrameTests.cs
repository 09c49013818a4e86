/*
 * Checks ZigBeeHelpFunc's frame helpers: building an AT command frame with its length and
 * checksum, the hex and ASCII text helpers, and GetValidData taking frames off a byte buffer, with
 * APIDataParser reading the frame it returns. The buffer tests cover garbage before a frame, a
 * frame that is not yet whole and a frame with a wrong checksum.
 */
using System.Collections;
using Xunit;
using ZigBeeOp;
using ZigBeeOp.ZigBee;

namespace ZigBeeExplorer.Tests
{
    public class FrameTests
    {
        [Fact]
        public void AtCommandFrameCarriesTheParameterAndAChecksum()
        {
            byte[] frame = ZigBeeHelpFunc.GetATCommandData("DH", ZigBeeHelpFunc.GetFormatedHexString("13A200")).Content;
            // The length 0x0007 counts the bytes 08 01 'D' 'H' 13 A2 00, which sum to 0x14A; the
            // low byte is 0x4A, and 0xFF - 0x4A gives the checksum 0xB5.
            Assert.Equal(new byte[] { 0x7E, 0x00, 0x07, 0x08, 0x01, (byte)'D', (byte)'H', 0x13, 0xA2, 0x00, 0xB5 }, frame);
            Assert.Equal("00 00 00 07", ZigBeeHelpFunc.GetFormatedHexString(XBee.emBaudrate.Baud115200));
            Assert.Equal("41 42", ZigBeeHelpFunc.GetASCIICodeString("AB"));
        }

        private static ArrayList Buffer(params byte[] bytes)
        {
            return new ArrayList(bytes);
        }

        // An AT command response to SL with the value 0x40A1B2C3; 0x81 is its checksum.
        private static readonly byte[] SL_RESPONSE = { 0x7E, 0x00, 0x09, 0x88, 0x01, (byte)'S', (byte)'L', 0x00, 0x40, 0xA1, 0xB2, 0xC3, 0x81 };

        [Fact]
        public void GetValidDataSkipsGarbageAndParsesTheResponse()
        {
            ArrayList buffer = Buffer(0x01, 0x02);
            buffer.AddRange(SL_RESPONSE);
            buffer.Add((byte)0x7E);

            byte[] frame = ZigBeeHelpFunc.GetValidData(buffer);

            APIDataParser parser = new APIDataParser(frame);
            Assert.True(parser.Valid);
            ATCommandResponseInfo info = parser.GetAtCommandResponseInfo();
            // Parameters starts after the status byte 00, so it holds only the four value bytes.
            Assert.Equal("SL", info.Command);
            Assert.Equal(new byte[] { 0x40, 0xA1, 0xB2, 0xC3 }, info.Parameters);
            // The garbage 01 02 is dropped, but the trailing 7E stays because fewer than 3 bytes
            // follow it.
            Assert.Equal(new object[] { (byte)0x7E }, buffer.ToArray());
        }

        [Fact]
        public void GetValidDataLeavesAPartialFrame()
        {
            ArrayList buffer = Buffer(SL_RESPONSE);
            buffer.RemoveAt(buffer.Count - 1);

            Assert.Null(ZigBeeHelpFunc.GetValidData(buffer));
            // The length field asks for 9 + 4 = 13 bytes and only 12 are there, so nothing is
            // removed.
            Assert.Equal(SL_RESPONSE.Length - 1, buffer.Count);

            buffer.Add(SL_RESPONSE[SL_RESPONSE.Length - 1]);
            Assert.Equal(SL_RESPONSE, ZigBeeHelpFunc.GetValidData(buffer));
        }

        [Fact]
        public void GetValidDataDropsAFrameWithABadChecksum()
        {
            ArrayList buffer = Buffer(SL_RESPONSE);
            buffer[buffer.Count - 1] = (byte)(SL_RESPONSE[SL_RESPONSE.Length - 1] + 1);
            buffer.AddRange(SL_RESPONSE);

            Assert.Equal(SL_RESPONSE, ZigBeeHelpFunc.GetValidData(buffer));
            // Once the bad frame's delimiter is dropped, the next 7E is the second copy's, so
            // everything before it goes too.
            Assert.Empty(buffer);
        }
    }
}
