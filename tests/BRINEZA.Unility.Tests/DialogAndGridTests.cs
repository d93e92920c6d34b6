/*
 * Tests DbcFileTool's open and save dialogs by answering real dialogs with keystrokes, and
 * ExcelTool's DataGridView to DataTable conversion by column name and by header text. Answer shows
 * a dialog on a separate thread, finds its window, sends the keys and returns what the dialog call
 * returned.
 */
using System.Data;
using System.Windows.Forms;

namespace BRINEZA.Unility.Tests
{
    // Run under xvfb-run: each dialog opens for real and is answered with xdotool's keystrokes.
    public class DialogAndGridTests
    {
        private readonly DbcFileTool tool = new DbcFileTool();

        // title: a regular expression for xdotool, which matches ASCII only.
        private static T Answer<T>(Func<T> showDialog, string title, params string[] keystrokes)
        {
            // The dialog runs on its own STA thread, which Windows Forms dialogs need, leaving
            // this thread free to send keys.
            T result = default;
            var thread = new Thread(() => result = showDialog());
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            string window = "";
            // Polls up to 100 times, 100 ms apart, and takes the first window id that xdotool
            // prints.
            for (int i = 0; i < 100 && window == ""; i++)
            {
                Thread.Sleep(100);
                window = Programs.Output("xdotool", "search --name \"" + title + "\"").Split('\n')[0];
            }
            // --sync waits until the window really has focus, so the first keystroke is not lost.
            Programs.Output("xdotool", "windowfocus --sync " + window);
            foreach (string keystroke in keystrokes)
            {
                Thread.Sleep(300);
                Programs.Output("xdotool", keystroke);
            }
            // Joining first means the dialog has closed and result is set before it is read; the
            // test fails if this takes over 10 s.
            Assert.True(thread.Join(10000));
            return result;
        }

        [Fact]
        public void OpenChannelData_ReadsTheFilePickedInTheDialog_OrNothingWhenCancelled()
        {
            string path = Path.Combine(Path.GetTempPath(), "picked-" + Guid.NewGuid().ToString("N") + ".dbc");
            tool.SaveChannelData(DbcFileToolTests.Messages(), path);

            var (messages, filepath, filename) = Answer(tool.OpenChannelData, ".DBC", "type --delay 20 \"" + path + "\"", "key Return");
            Assert.Equal((path, Path.GetFileName(path)), (filepath, filename));
            Assert.Equal(new[] { "Engine", "Body" }, messages.Select(m => m.CANName));

            // Cancelling gives null messages and empty path and name.
            Assert.Equal((null, "", ""), Answer(tool.OpenChannelData, ".DBC", "key Escape"));
            File.Delete(path);
        }

        [Fact]
        public void SaveChannelData_WithoutAPath_SavesBesideThePickedFolder_OrNotWhenCancelled()
        {
            // The dialog's first node is the desktop folder; the file name is built with a backslash.
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Backslash is not a path separator here, so "<desktop>\DBCFile[…].dbc" is a single
            // file name in the desktop's parent folder; old matches are deleted so Single sees
            // only this run's file.
            Func<string[]> saved = () => Directory.GetFiles(Path.GetDirectoryName(desktop)).Where(f => f.StartsWith(desktop + "\\DBCFile[") && f.EndsWith("].dbc")).ToArray();
            foreach (string old in saved()) { File.Delete(old); }

            // Tab moves into the folder tree, Down picks its first node and Return confirms.
            Assert.True(Answer(() => tool.SaveChannelData(DbcFileToolTests.Messages()), "Browse For Folder", "key Tab", "key Down", "key Return"));
            string file = saved().Single();
            Assert.Equal(new[] { "Engine", "Body" }, tool.OpenChannelData(file, "").DBCDataStructures.Select(m => m.CANName));
            File.Delete(file);

            // Escape cancels: the call gives false and no file is written.
            Assert.False(Answer(() => tool.SaveChannelData(DbcFileToolTests.Messages()), "Browse For Folder", "key Escape"));
            Assert.Empty(saved());
        }

        [Fact]
        public void DataGridViewToDataTable_ByNameAndByHeaderText()
        {
            // Without the blank new-row line only the two added rows are converted.
            using (var grid = new DataGridView { AllowUserToAddRows = false })
            {
                grid.Columns.Add("station", "Station");
                grid.Columns.Add("pressure", "Pressure");
                grid.Rows.Add("A1", 2.4);
                grid.Rows.Add("B2", null);

                var byName = new ExcelTool().DataGridViewToDataTable(grid, ExcelTool.HeadlineType.Name);
                var byHeader = new ExcelTool().DataGridViewToDataTable(grid, ExcelTool.HeadlineType.HeaderText);

                Assert.Equal(new[] { "station", "pressure" }, byName.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new[] { "Station", "Pressure" }, byHeader.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // The null cell comes out as empty text and 2.4 as "2.4".
                Assert.Equal(new[] { "A1|2.4", "B2|" }, byHeader.Rows.Cast<DataRow>().Select(r => $"{r[0]}|{r[1]}"));
            }
        }
    }
}
