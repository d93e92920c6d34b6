/*
 * Reads and writes a public instance property by name at run time, converting between the
 * property's type and a string.
 */
using System;
using System.Reflection;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 反射工具类
    /// </summary>
    public class ReflexTool
    {
        /// <summary>
        /// 获取模块编程对象的值
        /// </summary>
        /// <param name="FieldName">要获取值得字段名</param>
        /// <param name="obj">要获取值得对象</param>
        public static string? GetModelValue(string FieldName, object obj)
        {
            try
            {
                Type type = obj.GetType();
                // GetProperty only finds public properties and returns null for an unknown name,
                // which makes this line throw NullReferenceException.
                Object? o = type.GetProperty(FieldName).GetValue(obj, null);
                if (o == null) return null;
                string Value = Convert.ToString(o);
                // An empty string is returned as null, so callers cannot tell an empty value from
                // a missing one.
                if (string.IsNullOrEmpty(Value)) return null;
                return Value;
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// 设置Model的某个字段值
        /// </summary>
        /// <param name="FieldName">要设置的字段名</param>
        /// <param name="Value">值(字符串)</param>
        /// <param name="obj">要设置值的对象</param>
        /// <returns>设置好的对象实例</returns>
        public static object SetModelValue(string FieldName, string Value, object obj)
        {
            try
            {
                Type type = obj.GetType();
                // Convert.ChangeType needs a target type that implements IConvertible, and it
                // parses numbers and dates with the current culture.
                Object Result = Convert.ChangeType(Value, type.GetProperty(FieldName).PropertyType);//将Value转换为obj对应的属性的类型
                type.GetProperty(FieldName).SetValue(obj, Result, null);//给obj的对应属性赋值
                // The same instance is returned, already changed in place.
                return obj;
            }
            catch (Exception e)
            {
                throw e;
            }

        }
    }
}
