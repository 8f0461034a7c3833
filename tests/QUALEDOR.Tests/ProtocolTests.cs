/*
 * Covers framing, reply parsing, the stale-reply guard in GetResponse and the bit and hex helpers.
 * Each test that frames or parses sets the board itself first.
 */
using System.Reflection;
using QUALEDOR.Utility;
using Xunit;

namespace QUALEDOR.Tests
{
    /// <summary>
    /// The frame and reply handling that every serial job rests on. The framing follows
    /// Constant.EvkSelected, so these tests share one class and run one after another.
    /// </summary>
    public class ProtocolTests
    {
        [Fact]
        public void FormatCommand_FramesPerEvk()
        {
            Constant.EvkSelected = "LPC55S69";
            Assert.Equal("*#*pca8561ahn write 0x01=0x15^&@", Utility.Utility.FormatCommand("0x01=0x15", Constant.Command.Write));
            // For LPC55S69 a frame is *#*, the chip name, the command, its arguments and ^&@. With
            // no arguments, as for reset, no trailing space is added.
            Assert.Equal("*#*pca8561ahn reset^&@", Utility.Utility.FormatCommand("", Constant.Command.Reset));

            Constant.EvkSelected = "IMX8MMini";
            // IMX8MMini frames are the same but end in a newline.
            Assert.Equal("*#*pca8561ahn read 0x01 0x02^&@\n", Utility.Utility.FormatCommand("0x01 0x02", Constant.Command.Read));
        }

        [Fact]
        public void ParseResponse_ReadReply()
        {
            Constant.EvkSelected = "IMX8MMini";
            // A reply carries a flag after the command and then address=value:status items; status
            // 1 parses to true and 0 to false.
            var responses = Utility.Utility.ParseResponse("*$*pca8561ahn read 1 0x01=0x15:1 0x03=0x02:0", Constant.Command.Read);
            Assert.Equal(2, responses.Count);
            Assert.Equal("0x01", responses[0].Address);
            Assert.Equal("0x15", responses[0].Value);
            Assert.True(responses[0].Status);
            Assert.Equal("0x03", responses[1].Address);
            Assert.Equal("0x02", responses[1].Value);
            Assert.False(responses[1].Status);

            // A flag of 0 gives an empty list even though an item follows.
            Assert.Empty(Utility.Utility.ParseResponse("*$*pca8561ahn read 0 0x01=0x15:1", Constant.Command.Read));

            var partial = Utility.Utility.FormatResponse("0x01=0x15:1 0x02 0x03=0x00:1");
            // Parsing stops at the first item without a value, so 0x03, which comes after the bare
            // 0x02, is dropped too and one entry remains.
            Assert.Equal("0x01", Assert.Single(partial).Address);
        }

        [Fact]
        public void ParseResponseForSetting_SettingsDetailsReply()
        {
            Constant.EvkSelected = "LPC55S69";
            Assert.Equal("1 2.0 1", Utility.Utility.ParseResponseForSetting("*#*pca8561ahn settings_details 1 2.0 1^&@", Constant.Command.Settings_Details));

            Constant.EvkSelected = "IMX8MMini";
            // On both boards only the text after the command name comes back, with the frame
            // markers stripped.
            Assert.Equal("1 2.0 1", Utility.Utility.ParseResponseForSetting("*$*pca8561ahn settings_details 1 2.0 1", Constant.Command.Settings_Details));
        }

        [Fact]
        public void GetResponse_SecondCommandWaitsForItsOwnReply()
        {
            Constant.EvkSelected = "IMX8MMini";
            string firstReply = "*$*pca8561ahn read 1 0x01=0x15:1";
            // The receive thread stores the reply to the first read.
            typeof(UartSerial).GetField("response", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, firstReply);
            Assert.Contains("0x01=0x15:1", UartSerial.GetResponse(1, Constant.Command.Read));

            // The same read again, which the board does not answer (no port is open here).
            UartSerial.SendCommand(Utility.Utility.FormatCommand("0x01", Constant.Command.Read));
            // A new read must not be answered with the reply already taken. With nothing received
            // before the timeout, it gives an empty string.
            Assert.Equal(string.Empty, UartSerial.GetResponse(1, Constant.Command.Read));
        }

        [Fact]
        public void RegisterByteConversions()
        {
            // Hex comes back as 0x plus two upper-case digits, and binary is padded to eight bits.
            Assert.Equal("0x15", Utility.Utility.BinToHex("00010101"));
            Assert.Equal("00010101", Utility.Utility.HextoBinary("0x15"));
            Assert.Equal(5, Utility.Utility.BinToDec("101"));
        }
    }
}
