/*
 * File helpers: pick a folder in a dialog, and write or read a text file as UTF-8.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 文件工具类
    /// </summary>
    public static class FileTool
    {
        /// <summary>
        /// 选择文件夹
        /// </summary>
        /// <returns>选中的文件夹路径，取消时返回空字符串</returns>
        public static string SelectFolder()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : string.Empty;
            }
        }

        /// <summary>
        /// 字符串写入文件(覆盖)
        /// </summary>
        public static void StringToFile(string path, string text)
        {
            File.WriteAllText(path, text, Encoding.UTF8);
        }

        /// <summary>
        /// 读取文件内容
        /// </summary>
        public static string FileToString(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}
