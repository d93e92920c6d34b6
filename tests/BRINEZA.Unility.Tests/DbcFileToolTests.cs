/*
 * Tests DbcFileTool: saving messages and reading them back, finding a signal by name, packing and
 * unpacking values in Intel (DataOrder "1") and Motorola ("0") order, clamping to a signal's
 * range, and choosing float, signed or state decoding. Signal and Messages build the fixtures,
 * which DialogAndGridTests also uses.
 */
using static BRINEZA.Unility.DbcFileTool;

namespace BRINEZA.Unility.Tests
{
    public class DbcFileToolTests
    {
        private readonly DbcFileTool tool = new DbcFileTool();

        /// <summary>
        /// Numbers are stored as strings, as in a DBC signal; every signal gets the range 0 to 100
        /// and description "d".
        /// </summary>
        internal static DBCDataStructure._Channel Signal(string name, int start, int length, string order, string type, double factor = 1, double offset = 0) =>
            new DBCDataStructure._Channel
            {
                ChannelName = name, StartBit = start.ToString(), DataLength = length.ToString(), DataOrder = order, DataType = type,
                ScalingFactor = factor.ToString(), Offset = offset.ToString(), MinScope = "0", MaxScope = "100", Unit = "", Describe = "d"
            };

        /// <summary>
        /// Two messages: Engine (100) with Speed (Intel, unsigned, factor 0.1) and Level (Intel,
        /// signed, 32 bits from bit 32), and Body (200) with Angle (Motorola, signed, factor 0.5).
        /// </summary>
        internal static List<DBCDataStructure> Messages() => new List<DBCDataStructure>
        {
            new DBCDataStructure
            {
                CANID = "100", CANName = "Engine", ByteLength = "8", Describe = "Motor",
                Channel = new List<DBCDataStructure._Channel>
                {
                    Signal("Speed", 0, 16, "1", "+", 0.1),
                    Signal("Level", 32, 32, "1", "-"),
                }
            },
            new DBCDataStructure
            {
                CANID = "200", CANName = "Body", ByteLength = "8", Describe = "Door",
                Channel = new List<DBCDataStructure._Channel> { Signal("Angle", 7, 16, "0", "-", 0.5) }
            },
        };

        [Fact]
        public void SaveChannelData_IsReadBackByOpenChannelData_OrAMalformedFileByNothing()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dbc");
            var saved = Messages();
            // Level's SigValType is set so the round trip must keep it, and a message with no
            // channels is put in the middle to check that empty messages are kept in place.
            saved[0].Channel[1].SigValType = "1";
            saved.Insert(1, new DBCDataStructure { CANID = "150", CANName = "Empty", ByteLength = "0", Describe = "none" });
            Assert.True(tool.SaveChannelData(saved, path));

            var (messages, filepath, filename) = tool.OpenChannelData(path, "engine.dbc");

            Assert.Equal((path, "engine.dbc"), (filepath, filename));
            Assert.Equal(new[] { "100:Engine:8:Motor", "150:Empty:0:none", "200:Body:8:Door" }, messages.Select(m => $"{m.CANID}:{m.CANName}:{m.ByteLength}:{m.Describe}"));
            var speed = messages[0].Channel[0];
            // Speed's SigValType was never set yet must read back as "0".
            Assert.Equal(("Speed", "0", "16", "1", "+", "0.1", "0", "0", "100", "", "d", "0"),
                (speed.ChannelName, speed.StartBit, speed.DataLength, speed.DataOrder, speed.DataType, speed.ScalingFactor, speed.Offset, speed.MinScope, speed.MaxScope, speed.Unit, speed.Describe, speed.SigValType));
            Assert.Equal("1", messages[0].Channel[1].SigValType);
            Assert.Equal("Angle", messages[2].Channel.Single().ChannelName);

            // One incomplete SG_ line makes the whole read give null, not a partial list.
            File.AppendAllText(path, " SG_ Broken\n");
            Assert.Null(tool.OpenChannelData(path, "engine.dbc").DBCDataStructures);
            File.Delete(path);
        }

        [Fact]
        public void QueryChannelData_GivesTheIndexesOrNothing()
        {
            var (single, canIndex, channelIndex) = tool.QueryChannelData("Angle", Messages());
            // The indexes come back as strings: "1" is Body's place in the list and "0" is Angle's
            // place in it.
            Assert.Equal(("200", "Body", "Angle", "7", "1", "0"), (single.GroupID, single.GroupName, single.Channel.ChannelName, single.Channel.StartBit, canIndex, channelIndex));

            Assert.Equal((null, "", ""), tool.QueryChannelData("None", Messages()));
        }

        [Fact]
        public void Packs_AndUnpacks_InBothByteOrders()
        {
            var intelSigned = Signal("T", 16, 8, "1", "-", 1, -40);
            // Raw value is (value − offset) / factor: (−45 − −40) / 1 = −5, 8-bit two's complement
            // 0xFB, placed from bit 16, which is byte 2.
            byte[] frame = BitConverter.GetBytes(tool.TxSignalPack(-45, intelSigned));
            Assert.Equal(new byte[] { 0, 0, 0xFB, 0, 0, 0, 0, 0 }, frame);
            Assert.Equal(-45, tool.RxSignalUnpack(frame, intelSigned));

            var motorolaSigned = Signal("A", 7, 16, "0", "-", 0.5);
            // −2.5 / 0.5 = −5, 16-bit 0xFFFB; Motorola start bit 7 is the top bit of byte 0, so
            // the high byte FF comes first.
            frame = BitConverter.GetBytes(tool.TxSignalPack(-2.5, motorolaSigned));
            Assert.Equal(new byte[] { 0xFF, 0xFB, 0, 0, 0, 0, 0, 0 }, frame);
            Assert.Equal(-2.5, tool.RxSignalUnpack(frame, motorolaSigned));

            var motorolaState = Signal("S", 23, 16, "0", "+");
            // Start bit 23 is the top bit of byte 2, so 0x1234 fills bytes 2 and 3, high byte
            // first.
            frame = BitConverter.GetBytes(tool.TxStatePack(0x1234, motorolaState));
            Assert.Equal(new byte[] { 0, 0, 0x12, 0x34, 0, 0, 0, 0 }, frame);
            Assert.Equal(0x1234, tool.RxStateUnpack(frame, motorolaState));

            var intelState = Signal("U", 4, 4, "1", "+");
            // 99 does not fit 4 bits and is clamped to 15, which at bits 4..7 gives 0xF0.
            frame = BitConverter.GetBytes(tool.TxStatePack(99, intelState));
            Assert.Equal(0xF0, frame[0]);
            Assert.Equal(15, tool.RxStateUnpack(frame, intelState));
        }

        [Fact]
        public void TxSignalPack_ClampsToTheSignalsRange()
        {
            var unsigned = Signal("Speed", 0, 16, "1", "+", 0.1);
            // 7000 / 0.1 = 70000 exceeds 16 bits and becomes 0xFFFF; a negative value on an
            // unsigned signal becomes 0; the signed 8-bit limits are 127 (0x7F) and −128 (0x80).
            Assert.Equal(0xFFFFUL, tool.TxSignalPack(7000, unsigned));
            Assert.Equal(0UL, tool.TxSignalPack(-1, unsigned));
            var signed = Signal("T", 0, 8, "1", "-");
            Assert.Equal(0x7FUL, tool.TxSignalPack(300, signed));
            Assert.Equal(0x80UL, tool.TxSignalPack(-300, signed));
        }

        [Fact]
        public void ChannelDataAnalysis_ChoosesFloatSignedOrState()
        {
            var level = Signal("Level", 32, 32, "1", "-");
            level.SigValType = "1";
            // With SigValType "1" the four bytes from bit 32 are read as a float, here the bits of
            // 12.5f.
            byte[] frame = new byte[4].Concat(BitConverter.GetBytes(12.5f)).ToArray();
            Assert.Equal(12.5f, tool.ChannelDataAnalysis(frame, level));

            frame = new byte[] { 0xFF, 0, 0, 0, 0, 0, 0, 0 };
            // The same byte 0xFF reads as −1 for a signed signal and 255 for an unsigned one.
            Assert.Equal(-1.0, tool.ChannelDataAnalysis(frame, Signal("S", 0, 8, "1", "-")));
            Assert.Equal(255.0, tool.ChannelDataAnalysis(frame, Signal("U", 0, 8, "1", "+")));
        }
    }
}
