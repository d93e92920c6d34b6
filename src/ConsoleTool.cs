/*
 * Starts, stops and checks external processes by name or path, runs a program and captures its
 * standard output as text, and opens a URL through cmd. StartProcess and RestartPlatForm can hand
 * the launched program's full path to hideConsole on a background task that retries once a second
 * until it reports success. RestartPlatForm kills by process name, waits one second, then launches
 * through StartProcess with hiding turned off and does the hiding itself. The user32 and shell32
 * imports declare native Windows calls for finding and showing windows and for shell item
 * selection.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 控制台工具
    /// </summary>
    public static partial class ConsoleTool
    {

        /// <summary>
        /// Returns the handle of a top-level window matched by class name or title, or zero when
        /// none matches.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        [System.Runtime.InteropServices.DllImport("shell32.dll", ExactSpelling = true)]
        private static extern void ILFree(IntPtr pidlList);

        [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true)]
        private static extern IntPtr ILCreateFromPathW(string pszPath);

        [System.Runtime.InteropServices.DllImport("shell32.dll", ExactSpelling = true)]
        private static extern int SHOpenFolderAndSelectItems(IntPtr pidlList, uint cild, IntPtr children, uint dwFlags);



        /// <summary>
        /// 隐藏控制台程序执行
        /// </summary>
        /// <param name="Path">程序目录</param>
        /// <param name="FileName">程序名称</param>
        /// <param name="isHide">是否无显示执行</param>
        /// <returns></returns>
        public static bool StartProcess(string Path, string FileName, bool isHide = true)
        {
            // Any exception from Start, such as a missing file or bad directory, becomes a false
            // result instead of reaching the caller.
            try
            {
                using Process process = new Process();
                process.StartInfo.WorkingDirectory = Path;
                process.StartInfo.FileName = FileName;
                bool flag = process.Start();
                if (isHide)
                {
                    // The path is Path and FileName joined by a backslash, e.g. "C:\App" and
                    // "svc.exe" give "C:\App\svc.exe"; the task sleeps one second between
                    // hideConsole attempts until one returns true.
                    System.Threading.Tasks.Task.Factory.StartNew(() => { bool hidden = false; while (hidden == false) { hidden = hideConsole(Path + "\\" + FileName); System.Threading.Thread.Sleep(1000); } });
                }
                return flag;
            }
            catch { return false; }
        }

        /// <summary>
        /// 结束进程
        /// </summary>
        /// <param name="processName">进程名称</param>
        /// <returns></returns>
        public static bool KillProcess(string processName)
        {
            try
            {
                // Names are matched without the ".exe" extension; an empty array kills nothing and
                // still returns true.
                Process[] processes = Process.GetProcessesByName(processName);
                if (processes.Any())
                {
                    foreach (Process process in processes) { process.Kill(); }
                }
                // True only means no exception was thrown, not that any process was found.
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// 重新启动服务
        /// </summary>
        /// <param name="path"></param>
        /// <param name="filename"></param>
        /// <param name="processName"></param>
        /// <param name="isHide"></param>
        public static void RestartPlatForm(string path, string filename, string processName, bool isHide = true)
        {
            ConsoleTool.KillProcess(processName);
            // The pause gives killed processes time to exit before the new instance starts.
            System.Threading.Thread.Sleep(1000);
            // If the start fails, nothing is hidden and the caller is not told.
            if (ConsoleTool.StartProcess(path, filename, false)) //窗口由下方按isHide隐藏
            {
                if (isHide)
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() => { bool hidden = false; while (hidden == false) { hidden = hideConsole(path + "\\" + filename); System.Threading.Thread.Sleep(1000); } });
                }
            }
        }

        /// <summary>
        /// 进程是否启动
        /// </summary>
        /// <param name="processName">进程名称</param>
        /// <returns></returns>
        public static bool ProcessIsRun(string processName)
        {
            try
            {
                Process[] processes = Process.GetProcessesByName(processName);
                if (processes.Any())
                {
                    return true;
                }
                else { return false; }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 模拟控制台输入并返回信息
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="Data"></param>
        /// <param name="Hide"></param>
        public static string Console(string Path, string Data = null, bool Hide = true)
        {
            // dir is Path with its last backslash segment removed, e.g. "C:\Tools\run.exe" gives
            // "C:\Tools\"; a path with no backslash yields an empty working directory.
            string dir = Path.Replace(Path.Split('\\')[Path.Split('\\').Length - 1], "");
            ProcessStartInfo startInfo = new ProcessStartInfo()
            {
                WorkingDirectory = dir,     //文件所在目录
                FileName = Path,    //启动文件名
                UseShellExecute = false,    //是否壳执行
                RedirectStandardInput = true,   //重定向输入流
                RedirectStandardOutput = true,  //重定向输出流
                CreateNoWindow = Hide, //是否不创建窗口
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
            };
            //传参
            if (Data != null) { startInfo.Arguments = Data; }
            //启动文件
            StringBuilder message = new StringBuilder();

            // There is no try here, so a failed start throws to the caller.
            var p = Process.Start(startInfo);

            // The handler must be attached before BeginOutputReadLine, which starts asynchronous
            // reads that raise this event once per line.
            p.OutputDataReceived += (sender, e) =>
            {
                // 关键代码：判断输出内容非空时拼接到待返回的内容中
                if (!string.IsNullOrEmpty(e.Data))
                {
                    System.Diagnostics.Debug.WriteLine(e.Data);
                    message.AppendLine(e.Data);
                }
                else if (e.Data != null)
                {
                    //空行照样保留；输出流结束时Data为null，不拼接
                    message.AppendLine();
                }

            };
            p.BeginOutputReadLine();
            // With no timeout this blocks until the program ends and the redirected output has
            // been read to its end, so message is complete afterwards.
            p.WaitForExit();    //等待线程直到该线程终止,同步
            p.Close();  //释放关联资源
            p.Dispose();    //释放进程资源，不会关闭进程
            return message.ToString();  //获取输出流并返回
        }

        /// <summary>
        /// 调用浏览器打开指定Url网络连接
        /// </summary>
        /// <param name="url"></param>
        public static void ConsoleUrl(string url)
        {

            Process process = new Process();

            // cmd.exe is used so its built-in start command opens the URL with the system's
            // default handler.
            process.StartInfo.FileName = "cmd.exe";  //设置程序名

            process.StartInfo.UseShellExecute = false;      //关闭Shell的使用

            process.StartInfo.RedirectStandardInput = true; //重定向输入
            process.StartInfo.RedirectStandardOutput = false; //重定向标准输出
            process.StartInfo.RedirectStandardError = true; //重定向错误输出

            //不显示程序窗口
            process.StartInfo.CreateNoWindow = true;//是否在新窗口中启动该进程的值 (不显示程序窗口)

            process.Start();//启动程序

            //使用流的方式向cmd窗口写入命令
            string safeUrl = (url ?? "").Replace("\"", "").Replace("\r", "").Replace("\n", "");
            // Quotes and line breaks are stripped so the URL cannot close the quoted argument or
            // begin a new command line; a null url becomes empty, the first "" is start's window
            // title, and &exit makes cmd quit.
            process.StandardInput.WriteLine("start \"\" \"" + safeUrl + "\"&exit");
            //向cmd窗口发送输入信息 主要不能忘了最后的"&exit",

            process.StandardInput.AutoFlush = true;

            // Returns only after cmd has run the line and exited.
            process.WaitForExit();//等待程序执行完退出进程
            
            process.Close();//结束
        }
    }
}
