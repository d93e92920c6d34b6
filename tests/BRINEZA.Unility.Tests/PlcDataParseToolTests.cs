/*
 * Builds PLC reply byte streams by hand, runs them through PlcDataParseTool's decoders and checks
 * the JSON they return. Each stream is passed through Reply, and list replies start with Header,
 * whose count decides how many records are decoded even when more bytes follow. Message and text
 * numbers are written with Number and expected back as byte 3, byte 2 and the number, joined by
 * dots.
 */
using Newtonsoft.Json.Linq;
using static BRINEZA.Unility.Tests.ByteText;

namespace BRINEZA.Unility.Tests
{
    public class PlcDataParseToolTests
    {
        // A message or text number as the reply lays it out: bytes 0-1 the number, byte 2 and byte 3.
        private static byte[] Number(int low, byte b2, byte b3) => new byte[] { (byte)low, (byte)(low >> 8), b2, b3 };

        /// <summary>
        /// Seventy zero bytes, then the record count as Le writes it.
        /// </summary>
        private static IEnumerable<byte> Header(int count) => new byte[70].Concat(Le(count));

        [Fact]
        public void ACFA_DecodesRecordsAndStopsAtTheAnnouncedCount()
        {
            // Three records follow a header that announces two; after the two numbers, the Le
            // values read back as priority and status.
            var records = Enumerable.Range(1, 3).SelectMany(i =>
                Number(300 + i, 5, 3).Concat(Number(7, 2, 1)).Concat(Le(i)).Concat(Le(10 * i)));
            var json = JObject.Parse(PlcDataParseTool.ACFA(Reply(Header(2).Concat(records))));

            Assert.Equal("2", (string)json["消息数量"]);
            var list = (JArray)json["消息详情"];
            Assert.Equal(2, list.Count);
            // Number(301, 5, 3) prints as "3.5.301".
            Assert.Equal("3.5.301", (string)list[0]["消息编号"]);
            Assert.Equal("1.2.7", (string)list[0]["文本编号"]);
            Assert.Equal("2", (string)list[1]["优先级"]);
            Assert.Equal("20", (string)list[1]["消息状态"]);
        }

        [Fact]
        public void ACDI_DecodesTheSingleClearedAlarm()
        {
            // ACDI reads one record straight after the 70 bytes, with no count field.
            var bytes = new byte[70].Concat(Number(513, 4, 9)).Concat(Number(2, 0, 6)).Concat(Le(3)).Concat(Le(99));
            var json = JObject.Parse(PlcDataParseTool.ACDI(Reply(bytes)));

            Assert.Equal("9.4.513", (string)json["消息编号"]);
            Assert.Equal("6.0.2", (string)json["文本编号"]);
            Assert.Equal("3", (string)json["优先级"]);
        }

        [Fact]
        public void SANA_DecodesStatisticsRecords()
        {
            // After the two numbers come stop count 5i, stop type i and duration 600i, so the
            // second record gives 10, 2 and 1200.
            var records = Enumerable.Range(1, 2).SelectMany(i =>
                Number(i, 1, 2).Concat(Number(40 + i, 3, 4)).Concat(Le(5 * i)).Concat(Le(i)).Concat(Le(600 * i)));
            var json = JObject.Parse(PlcDataParseTool.SANA(Reply(Header(2).Concat(records))));

            Assert.Equal("2", (string)json["消息数量"]);
            var second = json["消息详情"][1];
            Assert.Equal("2.1.2", (string)second["消息编号"]);
            Assert.Equal("4.3.42", (string)second["文本编号"]);
            Assert.Equal("10", (string)second["停机次数"]);
            Assert.Equal("2", (string)second["停机类型"]);
            Assert.Equal("1200", (string)second["停机时长"]);
        }

        [Fact]
        public void SHIS_DecodesHistoryRecordsWithBothTimeForms()
        {
            // The expected detail times show these bytes read as day, month, a two-byte year (0xE8
            // + 0x07 × 256 = 2024), then hour, minute and second printed without zero padding.
            byte[] start = { 25, 11, 0xE8, 0x07, 8, 3, 9 }, end = { 12, 10, 0xE8, 0x07, 8, 3, 9 };
            var record = Le(77).Concat(Number(12, 1, 2)).Concat(Number(13, 3, 4)).Concat(Le(0)).Concat(Le(3600))
                .Concat(Le(3600)).Concat(Le(15)).Concat(start).Concat(end).ToArray();
            // Two copies of the record after a count of 1 must yield a single entry.
            var json = JObject.Parse(PlcDataParseTool.SHIS(Reply(Header(1).Concat(record).Concat(record))));

            var list = (JArray)json["消息详情"];
            Assert.Single(list);
            Assert.Equal("77", (string)list[0]["通过分析记录"]);
            Assert.Equal("2.1.12", (string)list[0]["消息编号"]);
            Assert.Equal("4.3.13", (string)list[0]["文本编号"]);
            // Timestamp 0 is expected at 08:00, eight hours after UTC midnight, and 3600 one hour
            // later.
            Assert.Equal("1970-01-01 08:00:00", (string)list[0]["开始时间"]);
            Assert.Equal("1970-01-01 09:00:00", (string)list[0]["结束时间"]);
            Assert.Equal("3600", (string)list[0]["停机时长"]);
            Assert.Equal("15", (string)list[0]["停机编号"]);
            Assert.Equal("2024-11-25 8:3:9", (string)list[0]["详情开始时间"]);
            Assert.Equal("2024-10-12 8:3:9", (string)list[0]["详情结束时间"]);
        }

        [Fact]
        public void SHFT_LabelsDaysFromTodayAndShowsShiftHours()
        {
            // Each day holds four shifts as start and end pairs in seconds. The expected texts
            // show hours truncated and taken modulo 24, so 30600 (8.5 h) shows as 8, 86400 as 0
            // and 90000 as 1.
            var day = Le(30600).Concat(Le(59400)).Concat(Le(59400)).Concat(Le(86400))
                .Concat(Le(0)).Concat(Le(3600)).Concat(Le(90000)).Concat(Le(93600)).ToArray();
            // Maps DayOfWeek to Monday = 1 … Sunday = 7; Sunday (0) gives (0 + 6) % 7 + 1 = 7.
            int today = ((int)DateTime.Now.DayOfWeek + 6) % 7 + 1;
            // Eight day blocks follow 297 leading bytes.
            var json = JObject.Parse(PlcDataParseTool.SHFT(Reply(new byte[297].Concat(Enumerable.Repeat(day, 8).SelectMany(d => d)))));

            var shifts = (JArray)json["班次"];
            Assert.Equal(8, shifts.Count);
            for (int i = 0; i < 8; i++)
            {
                // Labels start at today and wrap after 7, so the eighth repeats today.
                Assert.Equal(((today - 1 + i) % 7 + 1).ToString(), (string)shifts[i]["星期"]);
            }
            Assert.Equal("8  -  16 点", (string)shifts[0]["第一班时间"]);
            Assert.Equal("16  -  0 点", (string)shifts[0]["第二班时间"]);
            Assert.Equal("0 - 1 点", (string)shifts[0]["第三班时间"]);
            Assert.Equal("1 - 2 点", (string)shifts[0]["第四班时间"]);
        }

        [Fact]
        public void TimestampToDate_ReturnsTheDay()
        {
            // 86400 seconds is one day past the epoch; even with the eight-hour offset seen above,
            // the date stays 1970-01-02.
            Assert.Equal("1970-01-02", PlcDataParseTool.TimestampToDate("86400"));
        }
    }
}
