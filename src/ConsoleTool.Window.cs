/*
 * The window part of ConsoleTool: hides a started program's console window by its title.
 */
using System;

namespace BRINEZA.Unility
{
    public static partial class ConsoleTool
    {
        /// <summary>
        /// 隐藏指定标题的窗口
        /// </summary>
        /// <param name="title">窗口标题</param>
        /// <returns>找到并隐藏返回true，窗口不存在返回false</returns>
        private static bool hideConsole(string title)
        {
            IntPtr hWnd = FindWindow(null, title);
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }
            ShowWindow(hWnd, 0);
            return true;
        }
    }
}
