/*
 * Reflection helpers for enum types. They list values with their names, integer values and
 * Description text, read Description or DisplayName attributes from any member, iterate over an
 * enum's values, and convert integers or names back to enum values. ToDescription and
 * GetDescription both go through GetAttribute, and EnumValueToEnumObj goes through
 * EnumKeyToEnumObj.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 枚举扩展
    /// </summary>
    public static class EnumTool
    {
        /// <summary>
        /// 枚举数据实体
        /// </summary>
        public class EnumberEntity
        {
            public string Description { get; set; }
            public string EnumName { get; set; }
            public int? EnumValue { get; set; }

        }

        /// <summary>
        /// 将枚举转换成SelectList
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <returns>存放Key,Value,Description集合</returns>
        public static List<EnumberEntity> EnumToList<T>()
        {
            // T must be an enum type, or Enum.GetValues throws. Description stays null when a
            // member has no DescriptionAttribute, unlike GetDescription, which falls back to the
            // name. Convert.ToInt32 throws for values outside the int range.
            List<EnumberEntity> entities = new List<EnumberEntity>();
            //通过反射获取枚举的元数据集合
            Array EnumValueArray = Enum.GetValues(typeof(T));
            //遍历枚举数据集合
            foreach (var EnumValue in EnumValueArray)
            {
                //创建EnumberEntity实体
                EnumberEntity entity = new EnumberEntity();

                //如果Description属性不为空，设置，否则不设置
                var memInfo = EnumValue.GetType().GetField(EnumValue.ToString());
                var descriptionAttributes = memInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
                //判断是否存在Description属性
                if (descriptionAttributes != null && descriptionAttributes.Length > 0)
                {
                    DescriptionAttribute descriptionAttribute = descriptionAttributes[0] as DescriptionAttribute;
                    entity.Description = descriptionAttribute.Description;
                }
                //设置Value
                entity.EnumValue = Convert.ToInt32(EnumValue);
                //设置Key
                entity.EnumName = EnumValue.ToString();
                //添加
                entities.Add(entity);
            }
            //返回泛型集合
            return entities;
        }

        /// <summary>
        /// 获取枚举的Description属性
        /// </summary>
        /// <param name="member"></param>
        /// <param name="inherit"></param>
        /// <returns></returns>
        public static string GetDescription(this MemberInfo member, bool inherit = false)
        {
            // Description wins over DisplayName, and the member's own name is the last resort; for
            // example, a member marked [Description("Red light")] returns "Red light".
            var desc = member.GetAttribute<DescriptionAttribute>(inherit);
            if (desc != null)
                return desc.Description;

            var disp = member.GetAttribute<DisplayNameAttribute>(inherit);
            if (disp != null)
                return disp.DisplayName;

            return member.Name;
        }

        /// <summary>
        /// 通过反射获取指定字段值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToDescription(this object value)
        {
            // For an enum value, ToString gives the member name, which GetMember looks up on the
            // type. A combined flags value such as "A, B" matches no member, so the plain string
            // is returned.
            var mInfo = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            return mInfo != null ? mInfo.GetDescription() : value.ToString();
        }

        public static T GetAttribute<T>(this MemberInfo memberInfo, bool inherit = false)
            where T : Attribute
        {
            var atts = memberInfo.GetCustomAttributes(typeof(T), inherit);
            // Returns the first attribute of type T found, or null when there is none.
            return atts.FirstOrDefault() as T;
        }


        /// <summary>
        /// 循环枚举类型并调用对应的方法
        /// </summary>
        /// <typeparam name="T">传递的类型</typeparam>
        /// <param name="act"></param>
        public static void ForEach<T>(Action<T> act)
        {
            // The cast works because Enum.GetValues returns an array of the enum type itself;
            // values come in ascending unsigned order, not declaration order.
            T[] array = (T[])Enum.GetValues(typeof(T));
            for (int i = 0; i < array.Length; i++)
            {
                act(array[i]);
            }
        }


        /// <summary>
        /// 枚举Value转换为枚举对象
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="value">枚举值</param>
        /// <returns>枚举对象</returns>
        public static T EnumValueToEnumObj<T>(int value)
        {
            // A value with no named member gives a null name, which Enum.Parse rejects with an
            // exception; when several names share the value, one of them is used.
            string Key = Enum.GetName(typeof(T), value);
            //返回枚举值
            return EnumKeyToEnumObj<T>(Key);
        }

        /// <summary>
        /// 枚举Key转换为枚举对象
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="Key">枚举Key</param>
        /// <returns>枚举对象</returns>
        public static T EnumKeyToEnumObj<T>(string Key)
        {
            // Case-sensitive; also accepts numeric strings and comma-separated names, and throws
            // for any unknown name.
            return (T)Enum.Parse(typeof(T), Key);
        }
    }
}
