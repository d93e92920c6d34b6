/*
 * Shrinks the memory Windows keeps resident for processes. It first runs a full garbage
 * collection, then asks the system through native calls to trim the working set of this process or
 * of every process it can open.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BRINEZA.Unility
{
    public class RMATool
    {
        /// <summary>
        /// 设置指定进程的工作集大小
        /// </summary>
        /// <param name="process">要更改内存的进程句柄</param>
        /// <param name="minSize">以字节为单位的进程的最小工作集大小</param>
        /// <param name="maxSize">以字节为单位的进程的最大工作集大小</param>
        [DllImport("kernel32.dll")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        /// <summary>
        /// 修剪进程内存
        /// </summary>
        [DllImport("psapi.dll")]
        public static extern int EmptyWorkingSet(IntPtr hwProc);

        /// <summary>
        /// 释放当前进程的内存
        /// </summary>
        public static void ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes asks Windows to remove as many pages as possible from
                // this process's working set. The collection and finalizers above run first, so
                // the memory they free is released before trimming.
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        /// <summary>
        /// 释放所有进程的内存
        /// </summary>
        public static void ClearAllMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Process[] procs = Process.GetProcesses();
            for (int i = 0; i < procs.Length; i++)
            {
                try
                {
                    // Reading the handle of a protected or exited process throws. The empty catch
                    // skips that process and moves on to the next.
                    EmptyWorkingSet(procs[i].Handle);
                }
                catch
                {
                }
                procs[i].Dispose();
            }
        }
    }
}
