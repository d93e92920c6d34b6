/*
 * Example: saves a DBC file, reads it back and packs and decodes a frame with it; writes a
 * DataTable to an .xlsx file and reads it back; fits a curve; decodes a controller reply.
 */
using System.Data;
using BRINEZA.Unility;

namespace BRINEZA.Unility.Example
{
    internal static class Program
    {
        private static void Main()
        {
            string folder = Path.Combine(Path.GetTempPath(), "brineza-example");
            Directory.CreateDirectory(folder);

            // DBC: one message with one Intel signal, saved, read back and used to pack and unpack a value.
            var dbc = new DbcFileTool();
            var speed = new DbcFileTool.DBCDataStructure._Channel
            {
                ChannelName = "Speed", StartBit = "0", DataLength = "16", DataOrder = "1", DataType = "+",
                ScalingFactor = "0.1", Offset = "0", MinScope = "0", MaxScope = "6553.5", Unit = "rpm", Describe = "motor"
            };
            var messages = new List<DbcFileTool.DBCDataStructure>
            {
                new DbcFileTool.DBCDataStructure { CANID = "256", CANName = "Engine", ByteLength = "8", Describe = "engine", Channel = new List<DbcFileTool.DBCDataStructure._Channel> { speed } }
            };
            string dbcPath = Path.Combine(folder, "engine.dbc");
            Console.WriteLine("DBC saved: " + dbc.SaveChannelData(messages, dbcPath));
            var read = dbc.OpenChannelData(dbcPath, "engine.dbc");
            var signal = read.DBCDataStructures[0].Channel[0];
            Console.WriteLine($"DBC read: message {read.DBCDataStructures[0].CANName}, signal {signal.ChannelName} {signal.StartBit}|{signal.DataLength} x{signal.ScalingFactor} {signal.Unit}");
            byte[] frame = BitConverter.GetBytes(dbc.TxSignalPack(1234.5, signal));
            Console.WriteLine("Frame: " + BitConverter.ToString(frame) + " -> " + dbc.ChannelDataAnalysis(frame, signal) + " rpm");

            // Excel: a DataTable written to .xlsx and read back.
            var table = new DataTable();
            table.Columns.Add("Station");
            table.Columns.Add("Pressure");
            table.Rows.Add("A1", "2.4");
            table.Rows.Add("B2", "3.1");
            string xlsxPath = Path.Combine(folder, "pressure.xlsx");
            Console.WriteLine("Excel written: " + new ExcelTool().DataTableToExcelExp("Pressure", xlsxPath, true, table).Item2);
            foreach (DataRow row in ExcelTool.ExcelToDataTable(xlsxPath, true).Rows)
            {
                Console.WriteLine($"Excel read: {row["Station"]} = {row["Pressure"]}");
            }

            // Statistics and a fit on y = 2x + 1.
            double[] x = { 1, 2, 3, 4 };
            double[] y = { 3, 5, 7, 9 };
            Console.WriteLine($"Mean {ExcelTool.ArithmeticMean(y)}, median {ExcelTool.Median(y)}, slope {ExcelTool.SLOPE(y, x)}, intercept {ExcelTool.INTERCEPT(y, x)}");

            // A controller's cleared-alarm reply: 70 header bytes, then message number, text number and priority.
            string reply = "{" + string.Join(" ", Enumerable.Repeat("00", 70)) + " 2C 01 05 03 07 00 02 01 02 00 00 00}";
            Console.WriteLine("PLC reply: " + PlcDataParseTool.ACDI(reply));
        }
    }
}
