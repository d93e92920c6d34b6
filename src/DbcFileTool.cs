/*
 * Reads and writes CAN database text files, and packs and unpacks signal values to and from 64-bit
 * frame words. SaveChannelData turns a list of message records, each holding its signal records,
 * into file text. OpenChannelData parses that text back into the same records, and dialogs from
 * OpenFiles and FileTool supply the paths when none is given. QueryChannelData finds a signal by
 * name in a parsed list and reports where it sits. ChannelDataAnalysis picks a decoder for each
 * signal, and the Tx and Rx methods share the mask, byte-mirror and start-bit helpers so Intel and
 * Motorola signals end up in one bit layout.
 */
using System.Windows.Forms;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BRINEZA.Log;

namespace BRINEZA.Unility
{
    /// <summary>
    /// DBC文件扩展
    /// </summary>
    public class DbcFileTool
    {
        /// <summary>
        /// DBC文件数据结构
        /// </summary>
        public class DBCDataStructure
        {
            /// <summary>
            /// Message identifier as written after BO_, kept as text; SIG_VALTYPE_ lines are
            /// matched to messages by this exact string.
            /// </summary>
            public string CANID { get; set; }
            public string CANName { get; set; }
            public string ByteLength { get; set; }
            public string Describe { get; set; }
            /// <summary>
            /// Stays null for a message that had no SG_ lines when parsed; SaveChannelData treats
            /// null as an empty list.
            /// </summary>
            public List<_Channel> Channel { get; set; }
            public class _Channel
            {
                public string CANID { get; set; }
                public string ChannelName { get; set; }
                public string StartBit { get; set; }
                public string DataLength { get; set; }
                /// <summary>
                /// One character from the part after @: "0" sends the pack and unpack methods down
                /// the Motorola path, and any other value takes the Intel path.
                /// </summary>
                public string DataOrder { get; set; }
                /// <summary>
                /// The character after the byte order: "+" is unsigned, and the unpack and pack
                /// methods treat any other value as signed.
                /// </summary>
                public string DataType { get; set; }
                /// <summary>
                /// Physical value = raw × ScalingFactor + Offset; both are parsed with double.Parse
                /// at each use, in the current culture.
                /// </summary>
                public string ScalingFactor { get; set; }
                public string Offset { get; set; }
                public string MinScope { get; set; }
                public string MaxScope { get; set; }
                public string Unit { get; set; }
                public string Describe { get; set; }
                //信号类型(0-信号，1-状态信号)
                public string SigValType { set; get; } = "0";
            }
        }

        /// <summary>
        /// DBC文件数据结构
        /// </summary>
        public class DBCDataStructure_Single
        {
            /// <summary>
            /// Copied from the message's CANID by QueryChannelData.
            /// </summary>
            public string GroupID { get; set; }
            public string GroupName { get; set; }
            public string Length { get; set; }
            public string Describe { get; set; }
            /// <summary>
            /// Holds a copy of one signal's fields; unlike the list form, it has no CANID or
            /// SigValType.
            /// </summary>
            public _Channel Channel { get; set; }
            public class _Channel
            {
                public string ChannelName { get; set; }
                public string StartBit { get; set; }
                public string DataLength { get; set; }
                public string DataOrder { get; set; }
                public string DataType { get; set; }
                public string ScalingFactor { get; set; }
                public string Offset { get; set; }
                public string MinScope { get; set; }
                public string MaxScope { get; set; }
                public string Unit { get; set; }
                public string Describe { get; set; }
            }
        }

        /// <summary>
        /// 保存DBC文件
        /// </summary>
        public bool SaveChannelData(List<DBCDataStructure> dBCDataStructures, string FilePath = null)
        {
            try
            {
                //如果文件保存路径为空，则弹出提示窗口保存
                string path = string.Empty;
                // A null or empty FilePath opens a folder picker and names the file
                // DBCFile[yyyyMMddHHmmss].dbc in the chosen folder; cancelling the picker returns
                // false and writes nothing.
                if (string.IsNullOrEmpty(FilePath))
                {
                    path = FileTool.SelectFolder();
                    if (!string.IsNullOrEmpty(path))
                    {
                        FilePath = path + "\\DBCFile[" + DateTime.Now.ToString("yyyyMMddHHmmss") + "]" + ".dbc";
                    }
                    else
                    {
                        return false;
                    }
                }
                // With CANID 256, CANName Engine, ByteLength 8 and Describe Node1, the line is
                // "BO_ 256 Engine: 8 Node1 ". OpenChannelData reads this back by splitting on
                // single spaces, so field order and spacing must match its indexes.
                string messageFormat = "BO_ {0} {1}: {2} {3} ";
                // A signal Speed at bit 0, 16 bits, order 1, type +, factor 0.1, offset 0, range 0
                // to 6553.5, unit km/h and receiver Node1 becomes " SG_ Speed : 0|16@1+ (0.1,0)
                // [0|6553.5] "km/h" Node1". The leading space is what the parser's ^ SG_ pattern
                // expects.
                string signalFormat = " SG_ {0} : {1}|{2}@{3}{4} ({5},{6}) [{7}|{8}] \"{9}\" {10}";
                StringBuilder stringBuilder = new StringBuilder();
                //浮点信号的值类型记录，写在报文之后
                StringBuilder sigValTypes = new StringBuilder();
                // Fixed header: the version line, the new-symbols list and empty bit-timing and
                // node sections, all written before any message.
                stringBuilder.AppendLine("VERSION \"\"");
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("NS_ : ");
                stringBuilder.AppendLine("\tNS_DESC_");
                stringBuilder.AppendLine("\tCM_");
                stringBuilder.AppendLine("\tBA_DEF_");
                stringBuilder.AppendLine("\tBA_");
                stringBuilder.AppendLine("\tVAL_");
                stringBuilder.AppendLine("\tCAT_DEF_");
                stringBuilder.AppendLine("\tCAT_");
                stringBuilder.AppendLine("\tFILTER");
                stringBuilder.AppendLine("\tBA_DEF_DEF_");
                stringBuilder.AppendLine("\tEV_DATA_");
                stringBuilder.AppendLine("\tENVVAR_DATA_");
                stringBuilder.AppendLine("\tSGTYPE_");
                stringBuilder.AppendLine("\tSGTYPE_VAL_");
                stringBuilder.AppendLine("\tBA_DEF_SGTYPE_");
                stringBuilder.AppendLine("\tBA_SGTYPE_");
                stringBuilder.AppendLine("\tSIG_TYPE_REF_");
                stringBuilder.AppendLine("\tVAL_TABLE_");
                stringBuilder.AppendLine("\tSIG_GROUP_");
                stringBuilder.AppendLine("\tSIG_VALTYPE_");
                stringBuilder.AppendLine("\tSIGTYPE_VALTYPE_");
                stringBuilder.AppendLine("\tBO_TX_BU_");
                stringBuilder.AppendLine("\tBA_DEF_REL_");
                stringBuilder.AppendLine("\tBA_REL_");
                stringBuilder.AppendLine("\tBA_DEF_DEF_REL_");
                stringBuilder.AppendLine("\tBU_SG_REL_");
                stringBuilder.AppendLine("\tBU_EV_REL_");
                stringBuilder.AppendLine("\tBU_BO_REL_");
                stringBuilder.AppendLine("\tSG_MUL_VAL_");
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("BS_:");
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("BU_:");
                stringBuilder.AppendLine();
                foreach (DBCDataStructure item in dBCDataStructures)
                {
                    stringBuilder.AppendLine(string.Format(messageFormat, item.CANID, item.CANName, item.ByteLength, item.Describe));
                    // A message with no signals still gets its BO_ line and a blank line after it.
                    foreach (DBCDataStructure._Channel _channel in item.Channel ?? new List<DBCDataStructure._Channel>())
                    {
                        stringBuilder.AppendLine(string.Format(signalFormat, _channel.ChannelName, _channel.StartBit, _channel.DataLength, _channel.DataOrder, _channel.DataType, _channel.ScalingFactor, _channel.Offset, _channel.MinScope, _channel.MaxScope, _channel.Unit, _channel.Describe));
                        // Only non-zero value types are recorded, e.g. "SIG_VALTYPE_ 256 Speed :
                        // 1;". They are gathered separately and appended after every message
                        // block, which is where the parser needs them.
                        if (_channel.SigValType != "0")
                        {
                            sigValTypes.AppendLine(string.Format("SIG_VALTYPE_ {0} {1} : {2};", item.CANID, _channel.ChannelName, _channel.SigValType));
                        }
                    }
                    stringBuilder.AppendLine();
                }
                stringBuilder.Append(sigValTypes);
                // The file is written once, after the whole text is built, so an exception while
                // formatting means no write is attempted.
                FileTool.StringToFile(FilePath, stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false rather than thrown.
                LogHelper.Error("保存通道数据异常:" + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 打开DBC文件
        /// </summary>
        /// <returns>返回DBC数据结构与文件名称</returns>
        public (List<DBCDataStructure> DBCDataStructures, string filepath, string filename) OpenChannelData()
        {
            // A cancelled dialog gives (null, "", ""). Otherwise the chosen full path and bare
            // file name go to the overload that parses the file.
            var file = OpenFiles("dbc", "请选择要打开的DBC文件");
            string path = file.FilePath;
            string filename = file.SafeFileName;
            if (string.IsNullOrEmpty(path))
            {
                LogHelper.Info("打开文件操作流程结束，未选中文件");
                return (null,"","");
            }
            return OpenChannelData(path, filename);
        }

        /// <summary>
        /// 浏览文件对话框
        /// </summary>
        public (string FilePath, string SafeFileName) OpenFiles(string fileExt, string Message)
        {
            OpenFileDialog dialog = new OpenFileDialog();   //实例化Open文件对话框功能
            dialog.Title = Message;                        //对话框标题
            dialog.DefaultExt = fileExt;                                    //显示文件的类型
            // With fileExt "dbc" the filter becomes dbc文件|*.dbc, so only that extension is listed.
            dialog.Filter = fileExt + "文件|*." + fileExt;           //筛选文件
            // Cancel gives two empty strings, which the caller tests with IsNullOrEmpty.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return (dialog.FileName, dialog.SafeFileName);
            }
            else
            {
                return (string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// 打开DBC文件
        /// </summary>
        /// <returns>返回DBC数据结构与文件名称</returns>
        public (List<DBCDataStructure> DBCDataStructures, string filepath, string filename) OpenChannelData(string FilePath, string FileName)
        {
            //定义存放数据的泛型
            List<DBCDataStructure> DBCDataStructures = new List<DBCDataStructure>();

            try
            {
                // Reads line by line and keeps the current message in dBCDataStructure, so each
                // SG_ line attaches to the last BO_ line seen before it.
                using (var reader = new StreamReader(FilePath))
                {
                    string line = string.Empty;

                    //拆分字符串
                    string[] strings;
                    // These two counters gate SG_ lines. Once any BO_ line has been read, one of
                    // them stays non-zero, so only signal lines before the first message are
                    // skipped.
                    int messagesSinceSignal = 0;
                    int signalCount = 0;
                    DBCDataStructure dBCDataStructure = null;
                    List<DBCDataStructure._Channel> _Channels = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        //校验字符串
                        Regex messageRegex = new Regex(@"^BO_ \d+");
                        Regex signalRegex = new Regex(@"^ SG_ [.]*");
                        Regex valueTypeRegex = new Regex(@"^SIG_VALTYPE_ \d+");
                        //如果是报文
                        if (messageRegex.IsMatch(line))
                        {
                            //创建新的报文数据(上一报文无信号时也新建)
                            dBCDataStructure = new DBCDataStructure();
                            _Channels = new List<DBCDataStructure._Channel>();
                            // Splitting "BO_ 256 Engine: 8 Node1 " on spaces gives BO_, 256,
                            // Engine:, 8, Node1 and an empty trailing entry; the colon is then
                            // stripped from the name.
                            strings = line.Split(' ');
                            dBCDataStructure.CANID = strings[1];
                            dBCDataStructure.CANName = strings[2].Replace(":", "");
                            dBCDataStructure.ByteLength = strings[3];
                            dBCDataStructure.Describe = strings[4];
                            DBCDataStructures.Add(dBCDataStructure);
                            messagesSinceSignal++;
                        }
                        //如果是信号
                        if (signalRegex.IsMatch(line))
                        {
                            if (messagesSinceSignal >= 1 || signalCount >= 1)
                            {
                                // Splitting " SG_ Speed : 0|16@1+ (0.1,0) [0|6553.5] "km/h" Node1"
                                // yields an empty first entry for the leading space. That puts the
                                // name at index 2, the bit spec at 4, scaling at 5, range at 6,
                                // unit at 7 and receiver at 8.
                                strings = line.Split(' ');
                                DBCDataStructure._Channel _Channel = new DBCDataStructure._Channel();
                                _Channel.ChannelName = strings[2];
                                _Channel.Unit = strings[7].Split('"')[1];
                                _Channel.Describe = strings[8];
                                //起始位|长度@字节序与符号
                                string[] bits = strings[4].Split('|', '@');
                                // "0|16@1+" splits into 0, 16 and 1+, giving start bit 0, length
                                // 16, order 1 and type +.
                                _Channel.StartBit = bits[0];
                                _Channel.DataLength = bits[1];
                                _Channel.DataOrder = bits[2].Substring(0, 1);
                                _Channel.DataType = bits[2].Substring(1, 1);
                                //(比例因子,偏移)
                                string[] scaling = strings[5].Split('(', ',', ')');
                                // "(0.1,0)" splits into an empty entry, 0.1, 0 and an empty entry,
                                // so factor and offset sit at indexes 1 and 2.
                                _Channel.ScalingFactor = scaling[1];
                                _Channel.Offset = scaling[2];
                                //[最小值|最大值]
                                string[] range = strings[6].Split('[', '|', ']');
                                // "[0|6553.5]" splits the same way into min 0 and max 6553.5.
                                _Channel.MinScope = range[1];
                                _Channel.MaxScope = range[2];
                                _Channels.Add(_Channel);
                                // Channel is assigned only once a signal is added, so a message
                                // without signals keeps Channel null.
                                dBCDataStructure.Channel = _Channels;
                                signalCount++;
                                messagesSinceSignal = 0;
                            }
                            else
                            {
                                // Skips the rest of the loop for a signal line that comes before
                                // any message.
                                continue;
                            }
                        }
                        if (valueTypeRegex.IsMatch(line))
                        {
                            // "SIG_VALTYPE_ 256 Speed : 1;" gives CANID 256, name Speed and value
                            // type 1 once the semicolon is removed.
                            strings = line.Split(' ');
                            string CANID = strings[1];
                            string SigName = strings[2];
                            string SigValType = strings[4].Replace(";", "");
                            // Every message with that CANID and every signal with that name inside
                            // it is updated. The line must therefore follow the matching BO_ and
                            // SG_ lines, which is the order SaveChannelData writes.
                            for (int i1 = 0; i1 < DBCDataStructures.Count; i1++)
                            {
                                if (DBCDataStructures[i1].CANID.Equals(CANID))
                                {
                                    for (int j1 = 0; j1 < DBCDataStructures[i1].Channel.Count; j1++)
                                    {
                                        if (DBCDataStructures[i1].Channel[j1].ChannelName.Equals(SigName))
                                        {
                                            DBCDataStructures[i1].Channel[j1].SigValType = SigValType;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from reading, or from index lookups on a line with fewer fields than
                // expected, land here.
                LogHelper.Error("循环读取解析数据异常" + ex.ToString());
                //解析失败不返回部分数据
                DBCDataStructures.Clear();
            }
            // An empty list, whether from a failed parse or a file with no BO_ lines, is returned
            // as null; the path and name are always echoed back.
            return (DBCDataStructures.Count > 0 ? DBCDataStructures : null, FilePath, FileName);
        }

        /// <summary>
        /// 按照通道名获取数据
        /// </summary>
        /// <returns>返回DBC数据结构与CANID、ChannelName的索引</returns>
        public (DBCDataStructure_Single DBCDataStructure_Single, string CANID_Index, string ChannelName_Index) QueryChannelData(string ChannelName, List<DBCDataStructure> DBCDataStructures)
        {
            try
            {
                // Both indexes count from zero in list order: canIdIndex is the message's position
                // and channelIndex the signal's position within that message. For example, the
                // third signal of the second message gives ("1", "2").
                int canIdIndex = 0;
                foreach (var message in DBCDataStructures)
                {
                    int channelIndex = 0;
                    // A result object is built for each message but returned only on a name match,
                    // so the first match across all messages wins.
                    DBCDataStructure_Single result = new DBCDataStructure_Single();
                    result.Channel = new DBCDataStructure_Single._Channel();
                    result.GroupID = message.CANID;
                    result.GroupName = message.CANName;
                    result.Length = message.ByteLength;
                    result.Describe = message.Describe;
                    // Messages parsed without signals have Channel null and are skipped.
                    if (message.Channel != null)
                    {
                        foreach (var channel in message.Channel)
                        {
                            // Exact, case-sensitive comparison; a null ChannelName throws and is
                            // caught below.
                            if (ChannelName.Equals(channel.ChannelName))
                            {
                                result.Channel.ChannelName = channel.ChannelName;
                                result.Channel.DataLength = channel.DataLength;
                                result.Channel.DataOrder = channel.DataOrder;
                                result.Channel.DataType = channel.DataType;
                                result.Channel.Describe = channel.Describe;
                                result.Channel.MaxScope = channel.MaxScope;
                                result.Channel.MinScope = channel.MinScope;
                                result.Channel.Offset = channel.Offset;
                                result.Channel.ScalingFactor = channel.ScalingFactor;
                                result.Channel.StartBit = channel.StartBit;
                                result.Channel.Unit = channel.Unit;
                                return (result, canIdIndex.ToString(), channelIndex.ToString());
                            }
                            channelIndex++;
                        }
                    }
                    canIdIndex++;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("查询通道数据异常" + ex.ToString());
            }
            // Reached when no signal has the name or an exception occurred: null with two empty
            // index strings.
            return (null, string.Empty, string.Empty);
        }

        /// <summary>
        /// 按照单通道数据解析
        /// </summary>
        /// <param name="bytes">字节流数据</param>
        /// <param name="signal">通道数据</param>
        /// <returns>返回解析后的数据</returns>
        public object ChannelDataAnalysis(byte[] bytes, DBCDataStructure._Channel signal)
        {
            // SigValType "0" marks an integer signal that is decoded with scaling and offset.
            // DataType "-" picks the sign-extending decoder, and any other DataType picks the
            // unsigned one.
            if (signal.SigValType == "0")
            {
                if (signal.DataType == "-")
                {
                    //有符号数=信号
                    return RxSignalUnpack(bytes, signal);
                }
                else
                {
                    //无符号数=状态信号
                    return RxStateUnpack(bytes, signal);
                }
            }
            else
            {
                //如果是值描述信号
                //截取指定的字节数组
                int startByte = int.Parse(signal.StartBit) / 8;
                // For StartBit 32 and DataLength 32 this copies bytes 4 to 7.
                // BitConverter.ToSingle reads four bytes in the host's byte order, so DataLength
                // must be at least 32; scaling, offset and DataOrder are not applied on this path.
                int byteCount = int.Parse(signal.DataLength) / 8;
                byte[] valueBytes = new byte[byteCount];
                for (int c = startByte; c < byteCount + startByte; c++)
                {
                    valueBytes[c - startByte] = bytes[c];
                }
                //把字节数组转换为float
                return BitConverter.ToSingle(valueBytes, 0);
            }
        }

        /// <summary>
        /// 限位数据
        /// </summary>
        private static long CLAMP(long x, long low, long high)
        {
            // Returns low when x is below it and high when above, e.g. CLAMP(200, -128, 127) is
            // 127.
            return Math.Max(low, Math.Min(x, high));
        }
        /// <summary>
        /// Unsigned form used by TxStatePack, where low is 0 so only the upper bound can take
        /// effect.
        /// </summary>
        private static ulong CLAMP(ulong x, ulong low, ulong high)
        {
            return Math.Max(low, Math.Min(x, high));
        }

        /// <summary>
        /// 镜射数据
        /// </summary>
        private ulong MirrorMsg(ulong msg)
        {
            // Reverses the byte order of the word, so 0x0102030405060708 becomes
            // 0x0807060504030201 and frame byte 0 moves to the top byte; applying it twice gives
            // back the original.
            byte[] msgBytes = new byte[8] {
                (byte)(msg),
                (byte)(msg >> 8),
                (byte)(msg >> 16),
                (byte)(msg >> 24),
                (byte)(msg >> 32),
                (byte)(msg >> 40),
                (byte)(msg >> 48),
                (byte)(msg >> 56)
            };
            return ((UInt64)msgBytes[0] << 56) | ((UInt64)msgBytes[1] << 48) | ((UInt64)msgBytes[2] << 40) | ((UInt64)msgBytes[3] << 32)
            | ((UInt64)msgBytes[4] << 24) | ((UInt64)msgBytes[5] << 16) | ((UInt64)msgBytes[6] << 8) | msgBytes[7];
        }

        // 字节序为le时,获取起始位的start bits
        private byte GetStartBitLE(DBCDataStructure._Channel signal)
        {
            // 计算含有当前信号的字节数
            byte startByte = (byte)(int.Parse(signal.StartBit) / 8);
            // 64 -(信号长度 + 当前字节*8 + 起始位在当前字节中剩余的位数)
            return (byte)(64 - (int.Parse(signal.DataLength) + (8 * startByte) + (((8 * (startByte + 1)) - (int.Parse(signal.StartBit) + 1)) % 8)));
        }

        /// <summary>
        /// 信号打包
        /// </summary>
        public UInt64 TxSignalPack(double value, DBCDataStructure._Channel signal)
        {
            // Builds a word holding only this signal's bits. raw = round((value - Offset) /
            // ScalingFactor), clamped to -(2^(n-1))..2^(n-1)-1 unless DataType is "+", in which
            // case the range is 0..2^n-1. Example: an 8-bit signed Intel signal at StartBit 16
            // with value -3, factor 1 and offset 0 gives raw -3, two's complement 253 (0xFD), and
            // result 0xFD0000. Math.Round rounds halves to even.
            long raw_value;
            // Motorola signals (DataOrder "0") are shifted by GetStartBitLE and then mirrored. The
            // shift is 64 - (length + 8·startByte + (7 - StartBit mod 8)); for example, StartBit 7
            // with length 16 gives 48, the top two bytes, which the mirror turns into frame bytes
            // 0 (most significant) and 1. A DataLength from 1 to 63 gives a mask of that many low
            // bits.
            UInt64 bit_mask = (((UInt64)1 << int.Parse(signal.DataLength)) - 1);
            // 偏移缩放
            raw_value = (long)Math.Round((value - double.Parse(signal.Offset)) / double.Parse(signal.ScalingFactor));
            // 限幅
            if (!signal.DataType.Equals("+"))
                raw_value = CLAMP(raw_value, -((long)bit_mask >> 1) - 1, (long)bit_mask >> 1);
            else
                raw_value = CLAMP(raw_value, 0, (long)bit_mask);

            // 有符号数补码
            if (!signal.DataType.Equals("+") && (raw_value < 0)) { raw_value += ((long)1 << int.Parse(signal.DataLength)); }
            // 根据可移动位数来格式化填充位置，填充方式le(dbc->2)和motorola(dbc->1)支持
            if (signal.DataOrder != "0") return ((UInt64)raw_value & bit_mask) << int.Parse(signal.StartBit);  //0-表示MOTOROLA order,1-表示INTEL order
            else return MirrorMsg(((UInt64)raw_value & bit_mask) << GetStartBitLE(signal));
        }

        /// <summary>
        /// 状态信号打包
        /// </summary>
        public UInt64 TxStatePack(UInt64 value, DBCDataStructure._Channel signal)
        {
            // Same placement as TxSignalPack, but for a value that is already raw: no scaling and
            // no sign handling, only clamping to 0..2^n-1. For example, 20 written into a 4-bit
            // field becomes 15.
            UInt64 bit_mask = (((UInt64)1 << int.Parse(signal.DataLength)) - 1);
            value = CLAMP(value, 0, bit_mask);
            //根据可移动位数来格式化填充位置，填充方式le(dbc->2)和motorola(dbc->1)支持
            if (signal.DataOrder != "0") return (value & bit_mask) << int.Parse(signal.StartBit);   //0-表示MOTOROLA order,1-表示INTEL order
            else return MirrorMsg((value & bit_mask) << GetStartBitLE(signal));
        }

        /// <summary>
        /// 信号解包
        /// </summary>
        public double RxSignalUnpack(byte[] bytes, DBCDataStructure._Channel signal)
        {
            // The frame must hold at least 8 bytes, which are read as one word in the host's byte
            // order; on a little-endian host, frame bit n of an Intel signal is word bit n.
            UInt64 msgdata = BitConverter.ToUInt64(bytes, 0);
            long raw_value = 0;
            //创建掩码
            UInt64 bit_mask = ((UInt64)1 << int.Parse(signal.DataLength)) - 1;
            //注意: 此时取出来的数据，都被填充到了Intel LE的位置上
            if (signal.DataOrder != "0") raw_value = (long)(msgdata >> int.Parse(signal.StartBit)) & (long)bit_mask;  //0-表示MOTOROLA order,1-表示INTEL order
            else raw_value = (long)(MirrorMsg(msgdata) >> GetStartBitLE(signal)) & (long)bit_mask;

            // 上面是把数据从不同字节序格式化到统一的LE位置；然后这里是Intel LE位置的数据的符号扩展。
            if (signal.DataType != "+")
            {
                // 正数表示 pVal--->原码
                // 负数表示 pVal--->反码--->补码
                raw_value -= (((raw_value >> (int.Parse(signal.DataLength) - 1)) != 0) ? ((long)1 << int.Parse(signal.DataLength)) : 0);

            }
            // Sign extension example: with 8 bits, raw 0xFD (253) has its top bit set, so 256 is
            // subtracted to give -3. With factor 0.5 and offset 10 the result is -3 × 0.5 + 10 =
            // 8.5.
            return (raw_value * double.Parse(signal.ScalingFactor)) + double.Parse(signal.Offset);
        }

        /// <summary>
        /// 状态信号解包
        /// </summary>
        public double RxStateUnpack(byte[] bytes, DBCDataStructure._Channel signal)
        {
            // Unsigned counterpart of RxSignalUnpack: there is no sign extension, so every field
            // bit counts as magnitude. For example, an Intel field at StartBit 8 with length 4
            // over bytes 00 3A gives 0x3A & 0xF = 10, then 10 × factor + offset.
            UInt64 msgdata = BitConverter.ToUInt64(bytes, 0);
            UInt64 raw_value = 0;
            //创建掩码
            UInt64 bit_mask = ((UInt64)1 << int.Parse(signal.DataLength)) - 1;
            //注意: 此时取出来的数据，都被填充到了Intel LE的位置上
            if (signal.DataOrder != "0") raw_value = (msgdata >> int.Parse(signal.StartBit)) & bit_mask;
            else raw_value = (MirrorMsg(msgdata) >> GetStartBitLE(signal)) & bit_mask;
            //一个值 * 比例因子 + 偏移 = 被加载的值
            return (raw_value * double.Parse(signal.ScalingFactor)) + double.Parse(signal.Offset);
        }
    }
}
