/*
 * Byte helpers for controller replies: turns byte text (two hex digits a byte, separated by
 * spaces) into bytes, reads one to four bytes as an integer in either byte order, trims bytes from
 * both ends of an array and cuts an array into pieces of a fixed size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 字节工具类
    /// </summary>
    public static class ByteTool
    {
        /// <summary>
        /// 字节字符串转字节数组(如"01 0A FF")
        /// </summary>
        public static byte[] StrByteToBytes(string data)
        {
            return data.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => byte.Parse(s, NumberStyles.HexNumber)).ToArray();
        }

        /// <summary>
        /// 字节数组(1-4个字节)转整数
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <param name="isBigEndian">false:低位在前，true:高位在前</param>
        public static int ByteToInt(byte[] bytes, bool isBigEndian)
        {
            int value = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                int shift = 8 * (isBigEndian ? bytes.Length - 1 - i : i);
                value |= bytes[i] << shift;
            }
            return value;
        }

        /// <summary>
        /// 单字节转整数
        /// </summary>
        public static int ByteToInt(byte data, bool isBigEndian)
        {
            return data;
        }

        /// <summary>
        /// 去掉字节数组头部与尾部的字节
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <param name="head">去掉头部字节数</param>
        /// <param name="tail">去掉尾部字节数</param>
        public static byte[] BytesDispose(byte[] bytes, int head, int tail)
        {
            byte[] result = new byte[bytes.Length - head - tail];
            Array.Copy(bytes, head, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// 按指定长度分割字节数组
        /// </summary>
        public static List<byte[]> ByteListSegmentation(byte[] bytes, int size)
        {
            List<byte[]> list = new List<byte[]>();
            for (int i = 0; i < bytes.Length; i += size)
            {
                list.Add(bytes.Skip(i).Take(size).ToArray());
            }
            return list;
        }
    }
}
