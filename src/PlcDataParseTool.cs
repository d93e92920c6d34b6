/*
 * Decodes controller replies, which arrive as byte text wrapped in braces, into JSON. Each public
 * method strips the braces, turns the text into bytes with ByteTool, skips a fixed header, cuts
 * the rest into fixed-size records and cuts each record into fields. It then fills one of the
 * nested result classes and passes that object to JsonTool.JsonEntityToString. List replies read
 * their record count from bytes 70–73 and stop once that many records are taken. The shift plan
 * has no count; its records are labelled by weekday instead.
 */
namespace BRINEZA.Unility
{
    /// <summary>
    /// PLC输出数据解析工具类
    /// </summary>
    public static class PlcDataParseTool
    {
        /// <summary>
        /// 查询报警
        /// </summary>
        /// <param name="data">解析的字节字符串</param>
        /// <returns>解析结果</returns>
        public static string ACFA(string data)
        {
            // The nested classes never initialise their lists, so this check always creates a new
            // list.
            _ACFA obj = new _ACFA();
            if (obj.消息详情 == null)
            {
                obj.消息详情 = new List<_ACFA.dataarr>();
            }
            data = data.Replace("{", "").Replace("}", "");
            byte[] bytes = ByteTool.StrByteToBytes(data);
            // Bytes 70–73 hold the number of alarm records. A reply shorter than 74 bytes throws
            // IndexOutOfRangeException here.
            int Count = ByteTool.ByteToInt(new byte[] { bytes[70], bytes[71], bytes[72], bytes[73] }, false);
            obj.消息数量 = Count.ToString();
            // The count has to be read before the array is replaced, because offsets 70–73 refer
            // to the full reply. The remainder is then cut into 16-byte records, each made of four
            // 4-byte fields.
            bytes = ByteTool.BytesDispose(bytes, 74, 0);
            List<byte[]> records = ByteTool.ByteListSegmentation(bytes, 16);
            foreach (byte[] record in records)
            {
                _ACFA.dataarr entry = new _ACFA.dataarr();
                List<byte[]> fields = ByteTool.ByteListSegmentation(record, 4);
                for (int i = 0; i < fields.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            byte[] messageNumber = fields[i];
                            // This layout is used for every message number and text number below:
                            // byte 3, then byte 2, then bytes 0 and 1 converted together, joined
                            // by dots.
                            entry.消息编号 = $"{ByteTool.ByteToInt(messageNumber[3], false)}.{ByteTool.ByteToInt(messageNumber[2], false)}.{ByteTool.ByteToInt(new byte[] { messageNumber[0], messageNumber[1] }, false)}";
                            break;
                        case 1:
                            byte[] textNumber = fields[i];
                            entry.文本编号 = $"{ByteTool.ByteToInt(textNumber[3], false)}.{ByteTool.ByteToInt(textNumber[2], false)}.{ByteTool.ByteToInt(new byte[] { textNumber[0], textNumber[1] }, false)}";
                            break;
                        case 2:
                            // Priority and status, in fields 2 and 3, are plain integers written
                            // as text.
                            entry.优先级 = ByteTool.ByteToInt(fields[i], false).ToString();
                            break;
                        case 3:
                            entry.消息状态 = ByteTool.ByteToInt(fields[i], false).ToString();
                            break;
                    }
                }
                obj.消息详情.Add(entry);
                // Parsing stops once the list holds as many records as the header announced, so
                // any segments after that are ignored. If the header count is larger than the
                // number of segments, the list comes out shorter while 消息数量 still shows the header
                // value.
                if (obj.消息详情.Count.Equals(Count))
                {
                    break;
                }
            }
            return JsonTool.JsonEntityToString(obj);
        }

        /// <summary>
        /// 清除报警
        /// </summary>
        /// <param name="data">解析的字节字符串</param>
        /// <returns>解析结果</returns>
        public static string ACDI(string data)
        {
            _ACDI obj = new _ACDI();
            data = data.Replace("{", "").Replace("}", "");
            byte[] bytes = ByteTool.StrByteToBytes(data);
            // A clear reply holds one record and has no count. Its fields start at offset 70.
            bytes = ByteTool.BytesDispose(bytes, 70, 0);
            List<byte[]> fields = ByteTool.ByteListSegmentation(bytes, 4);
            for (int i = 0; i < fields.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        byte[] messageNumber = fields[i];
                        obj.消息编号 = $"{ByteTool.ByteToInt(messageNumber[3], false)}.{ByteTool.ByteToInt(messageNumber[2], false)}.{ByteTool.ByteToInt(new byte[] { messageNumber[0], messageNumber[1] }, false)}";
                        break;
                    case 1:
                        byte[] textNumber = fields[i];
                        obj.文本编号 = $"{ByteTool.ByteToInt(textNumber[3], false)}.{ByteTool.ByteToInt(textNumber[2], false)}.{ByteTool.ByteToInt(new byte[] { textNumber[0], textNumber[1] }, false)}";
                        break;
                    case 2:
                        // Only the first three 4-byte fields are read. Any fourth field falls
                        // through the switch and is ignored, which is why _ACDI has no status.
                        obj.优先级 = ByteTool.ByteToInt(fields[i], false).ToString();
                        break;
                }
            }
            return JsonTool.JsonEntityToString(obj);
        }

        /// <summary>
        /// 综合统计
        /// </summary>
        /// <param name="data">解析的字节字符串</param>
        /// <returns>解析结果</returns>
        public static string SANA(string data)
        {
            _SANA obj = new _SANA();
            if (obj.消息详情 == null)
            {
                obj.消息详情 = new List<_SANA.dataarr>();
            }
            data = data.Replace("{", "").Replace("}", "");
            byte[] bytes = ByteTool.StrByteToBytes(data);
            // This uses the same header as the alarm query: the record count is in bytes 70–73 and
            // the records start at offset 74.
            int Count = ByteTool.ByteToInt(new byte[] { bytes[70], bytes[71], bytes[72], bytes[73] }, false);
            obj.消息数量 = Count.ToString();
            bytes = ByteTool.BytesDispose(bytes, 74, 0);
            // Statistics records are 20 bytes long: message number, text number, then the stoppage
            // count, type and duration as plain integers.
            List<byte[]> records = ByteTool.ByteListSegmentation(bytes, 20);
            foreach (byte[] record in records)
            {
                _SANA.dataarr entry = new _SANA.dataarr();
                List<byte[]> fields = ByteTool.ByteListSegmentation(record, 4);
                for (int i = 0; i < fields.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            byte[] messageNumber = fields[i];
                            entry.消息编号 = $"{ByteTool.ByteToInt(messageNumber[3], false)}.{ByteTool.ByteToInt(messageNumber[2], false)}.{ByteTool.ByteToInt(new byte[] { messageNumber[0], messageNumber[1] }, false)}";
                            break;
                        case 1:
                            byte[] textNumber = fields[i];
                            entry.文本编号 = $"{ByteTool.ByteToInt(textNumber[3], false)}.{ByteTool.ByteToInt(textNumber[2], false)}.{ByteTool.ByteToInt(new byte[] { textNumber[0], textNumber[1] }, false)}";
                            break;
                        case 2:
                            entry.停机次数 = ByteTool.ByteToInt(fields[i], false).ToString();
                            break;
                        case 3:
                            entry.停机类型 = ByteTool.ByteToInt(fields[i], false).ToString();
                            break;
                        case 4:
                            entry.停机时长 = ByteTool.ByteToInt(fields[i], false).ToString();
                            break;
                    }
                }
                obj.消息详情.Add(entry);
                if (obj.消息详情.Count.Equals(Count))
                {
                    break;
                }
            }
            return JsonTool.JsonEntityToString(obj);
        }

        /// <summary>
        /// 停机历史
        /// </summary>
        /// <param name="data">解析的字节字符串</param>
        /// <returns>解析结果</returns>
        public static string SHIS(string data)
        {
            _SHIS obj = new _SHIS();
            if(obj.消息详情 == null)
            {
                obj.消息详情 = new List<_SHIS.dataarr>();
            }
            data = data.Replace("{", "").Replace("}", "");
            byte[] bytes = ByteTool.StrByteToBytes(data);
            int Count = ByteTool.ByteToInt(new byte[] { bytes[70], bytes[71], bytes[72], bytes[73] }, false);
            obj.消息数量 = Count.ToString();
            bytes = ByteTool.BytesDispose(bytes, 74, 0);
            // History records are 42 bytes long. The first seven 4-byte fields are read by
            // position. The two 7-byte date blocks, at record offsets 28–34 and 35–41, do not line
            // up with 4-byte fields, so cases 7 and 8 read the record array directly and ignore
            // their own chunk.
            List<byte[]> records = ByteTool.ByteListSegmentation(bytes, 42);
            foreach (byte[] record in records)
            {
                _SHIS.dataarr entry = new _SHIS.dataarr();
                List<byte[]> fields = ByteTool.ByteListSegmentation(record, 4);
                for (int i = 0; i < fields.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            // Field 0 is kept as a raw integer.
                            entry.通过分析记录 = ByteTool.ByteToInt(fields[i], false).ToString();
                            break;
                        case 1:
                            byte[] messageNumber = fields[i];
                            entry.消息编号 = $"{ByteTool.ByteToInt(messageNumber[3], false)}.{ByteTool.ByteToInt(messageNumber[2], false)}.{ByteTool.ByteToInt(new byte[] { messageNumber[0], messageNumber[1] }, false)}";
                            break;
                        case 2:
                            byte[] textNumber = fields[i];
                            entry.文本编号 = $"{ByteTool.ByteToInt(textNumber[3], false)}.{ByteTool.ByteToInt(textNumber[2], false)}.{ByteTool.ByteToInt(new byte[] { textNumber[0], textNumber[1] }, false)}";
                            break;
                        case 3:
                            // Fields 3 and 4 are seconds counted from 1970-01-01. The fixed 28800
                            // seconds shifts the result by eight hours, so a raw value of 0 prints
                            // as 08:00:00 on that day.
                            DateTime startTime = DateTime.Parse("1970-01-01 00:00:00").AddSeconds(ByteTool.ByteToInt(fields[i], false));
                            startTime = startTime.AddSeconds(28800);//Plc时间转本地时间差
                            entry.开始时间 = startTime.ToString("yyyy-MM-dd HH:mm:ss");
                            break;
                        case 4:
                            DateTime endTime = DateTime.Parse("1970-01-01 00:00:00").AddSeconds(ByteTool.ByteToInt(fields[i], false));
                            endTime = endTime.AddSeconds(28800);//Plc时间转本地时间差
                            entry.结束时间 = endTime.ToString("yyyy-MM-dd HH:mm:ss");
                            break;
                        case 5:
                            // Duration and stoppage number are raw integers, with no unit
                            // conversion.
                            entry.停机时长 = ByteTool.ByteToInt(fields[i], false).ToString();
                            break;
                        case 6:
                            entry.停机编号 = ByteTool.ByteToInt(fields[i], false).ToString();
                            break;
                        case 7:
                            // Day and month take one byte each. The year spans two bytes; hour,
                            // minute and second take one byte each.
                            int day = ByteTool.ByteToInt(record[28], false);
                            int month = ByteTool.ByteToInt(record[29], false);
                            int year = ByteTool.ByteToInt(new byte[] { record[30], record[31] }, false);

                            int hour = ByteTool.ByteToInt(record[32], false);
                            int minute = ByteTool.ByteToInt(record[33], false);
                            int second = ByteTool.ByteToInt(record[34], false);
                            // The parts are not zero-padded, so hour 8, minute 3 and second 9 come
                            // out as 8:3:9, unlike the fixed format used by fields 3 and 4.
                            entry.详情开始时间 = $"{year}-{month}-{day} {hour}:{minute}:{second}";
                            break;
                        case 8:
                            int day1 = ByteTool.ByteToInt(record[35], false);
                            int month1 = ByteTool.ByteToInt(record[36], false);
                            int year1 = ByteTool.ByteToInt(new byte[] { record[37], record[38] }, false);

                            int hour1 = ByteTool.ByteToInt(record[39], false);
                            int minute1 = ByteTool.ByteToInt(record[40], false);
                            int second1 = ByteTool.ByteToInt(record[41], false);
                            entry.详情结束时间 = $"{year1}-{month1}-{day1} {hour1}:{minute1}:{second1}";
                            break;
                    }

                }
                obj.消息详情.Add(entry);
                if (obj.消息详情.Count.Equals(Count))
                {
                    break;
                }
            }
            return JsonTool.JsonEntityToString(obj);
        }

        /// <summary>
        /// 班次计划
        /// </summary>
        /// <param name="data">解析的字节字符串</param>
        /// <returns>解析结果</returns>
        public static string SHFT(string data)
        {
            _SHFT obj = new _SHFT();
            if (obj.班次 == null)
            {
                obj.班次 = new List<_SHFT.dataarr>();
            }
            data = data.Replace("{", "").Replace("}", "");
            byte[] bytes = ByteTool.StrByteToBytes(data);
            // Shift data starts at offset 297 and is cut into 32-byte day records. Each day record
            // holds four 8-byte shifts, and each shift's two 4-byte halves are its start and end
            // in seconds, shown as hours by SecondToHour.
            bytes = ByteTool.BytesDispose(bytes, 297, 0);
            List<byte[]> records = ByteTool.ByteListSegmentation(bytes, 32);
            List<byte[]> split;
            int DayStart;
            int DayEnd;
            string[] conversion = { "7", "1", "2", "3", "4", "5", "6" };
            // DayOfWeek counts Sunday as 0, so the table maps Monday to 1 and Sunday to 7; for
            // example, Saturday gives index 6 and label 6.
            string weekday = conversion[(int)DateTime.Now.DayOfWeek];
            int weekdayCount = int.Parse(weekday);

            foreach (byte[] record in records)
            {
                _SHFT.dataarr entry = new _SHFT.dataarr();
                List<byte[]> fields = ByteTool.ByteListSegmentation(record, 8);
                for (int i = 0; i < fields.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            split = ByteTool.ByteListSegmentation(fields[i], 4);
                            DayStart = ByteTool.ByteToInt(split[0], false);
                            DayEnd = ByteTool.ByteToInt(split[1], false);
                            // Minutes are dropped from the display: a shift from 30600 to 59400
                            // seconds reads as 8 - 16 点.
                            entry.第一班时间 = SecondToHour(DayStart) + "  -  " + SecondToHour(DayEnd) + " 点";
                            break;
                        case 1:
                            split = ByteTool.ByteListSegmentation(fields[i], 4);
                            DayStart = ByteTool.ByteToInt(split[0], false);
                            DayEnd = ByteTool.ByteToInt(split[1], false);
                            entry.第二班时间 = SecondToHour(DayStart) + "  -  " + SecondToHour(DayEnd) + " 点";
                            break;
                        case 2:
                            split = ByteTool.ByteListSegmentation(fields[i], 4);
                            DayStart = ByteTool.ByteToInt(split[0], false);
                            DayEnd = ByteTool.ByteToInt(split[1], false);
                            entry.第三班时间 = SecondToHour(DayStart) + " - " + SecondToHour(DayEnd) + " 点";
                            break;
                        case 3:
                            split = ByteTool.ByteListSegmentation(fields[i], 4);
                            DayStart = ByteTool.ByteToInt(split[0], false);
                            DayEnd = ByteTool.ByteToInt(split[1], false);
                            entry.第四班时间 = SecondToHour(DayStart) + " - " + SecondToHour(DayEnd) + " 点";
                            break;
                    }
                }
                // The first record is labelled with today's weekday and each later record with the
                // next day, wrapping from 7 back to 1; starting on a Saturday gives 6, 7, 1, 2 and
                // so on. The check runs before the post-increment, so 8 is never written.
                if (weekdayCount > 7)
                {
                    weekdayCount = 1;
                }
                entry.星期 = weekdayCount++.ToString();
                obj.班次.Add(entry);
            }
            return JsonTool.JsonEntityToString(obj);
        }

        /// <summary>
        /// 秒转小时
        /// </summary>
        private static string SecondToHour(double time)
        {
            // Splits whole seconds into hours, minutes and seconds, but returns only the hours
            // modulo 24 as text. For example, 90000 seconds is 25 hours and returns 1, and
            // anything under 3600 returns 0.
            int H = 0;
            int M = 0;
            int S = 0;

            S = Convert.ToInt32(time);

            if (S >= 60)
            {
                M = S / 60;
                S = S % 60;
            }
            if (M >= 60)
            {
                H = M / 60;
                M = M % 60;
            }
            return (H % 24).ToString();
        }

        public static string TimestampToDate(string param)
        {
            // Reads a decimal string of seconds counted from 1970-01-01 and returns only the date.
            // Unlike SHIS, it adds no eight-hour shift. Non-numeric text makes double.Parse throw.
            DateTime start = DateTime.Parse("1970-01-01 00:00:00").AddSeconds(double.Parse(param));
            return start.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 查询报警
        /// </summary>
        public class _ACFA
        {
            /// <summary>
            /// The record count as the header reports it, kept as text like every other decoded
            /// value.
            /// </summary>
            public string 消息数量 { get; set; }
            /// <summary>
            /// Filled by ACFA in the order the records appear in the reply.
            /// </summary>
            public List<dataarr> 消息详情 { get; set; }

            public class dataarr
            {
                public string 消息编号 { get; set; }
                public string 文本编号 { get; set; }
                public string 优先级 { get; set; }
                public string 消息状态 { get; set; }
            }
        }

        /// <summary>
        /// 清除报警
        /// </summary>
        public class _ACDI
        {
            /// <summary>
            /// Holds the single cleared alarm. Its three properties match the three fields ACDI
            /// reads.
            /// </summary>
            public string 消息编号 { get; set; }
            public string 文本编号 { get; set; }
            public string 优先级 { get; set; }
        }

        /// <summary>
        /// 综合统计
        /// </summary>
        public class _SANA
        {
            public string 消息数量 { get; set; }
            public List<dataarr> 消息详情 { get; set; }

            public class dataarr
            {
                public string 消息编号 { get; set; }
                public string 文本编号 { get; set; }
                public string 停机次数 { get; set; }
                public string 停机类型 { get; set; }
                public string 停机时长 { get; set; }
            }
        }

        /// <summary>
        /// 停机历史
        /// </summary>
        public class _SHIS { 
            public string 消息数量 { get; set; }
            public List<dataarr> 消息详情 { get; set; }

            public class dataarr
            {
                /// <summary>
                /// The raw integer from the first 4-byte field of each history record.
                /// </summary>
                public string 通过分析记录 { get; set; }
                public string 消息编号 { get; set; }
                public string 文本编号 { get; set; }
                public string 开始时间 { get; set; }
                public string 结束时间 { get; set; }
                public string 停机时长 { get; set; }
                public string 停机编号 { get; set; }
                /// <summary>
                /// Built from the 7-byte date blocks and not zero-padded, unlike 开始时间 and 结束时间.
                /// </summary>
                public string 详情开始时间 { get; set; }
                public string 详情结束时间 { get; set; }
            }
        }

        /// <summary>
        /// 班次计划
        /// </summary>
        public class _SHFT
        {
            public List<dataarr> 班次 { get; set; }

            public class dataarr
            {
                /// <summary>
                /// A weekday number from 1 to 7, Monday first. SHFT assigns it by the record's
                /// position and does not read it from the data.
                /// </summary>
                public string 星期 { get; set; }
                public string 第一班时间 { get; set; }
                public string 第二班时间 { get; set; }
                public string 第三班时间 { get; set; }
                public string 第四班时间 { get; set; }
            }
        }
    }
}
