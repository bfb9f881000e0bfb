using System;

namespace TIM
{
    public static class EnumExtension
    {
        /// <summary>
        /// Returns the first Description attribute text, or the member name when there is none.
        /// </summary>
        public static string GetEnumDescription(this Enum enumValue)
        {
            var str = enumValue.ToString();
            // GetField returns null for values that match no named member, such as combined or
            // out-of-range values: their text is returned as it is.
            var field = enumValue.GetType().GetField(str);
            if (field == null) return str;
            var objs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false); //获取描述属性
            if (objs.Length == 0)  //当描述属性没有时，直接返回名称
                return str;

            var descriptionAttribute = (System.ComponentModel.DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }

        /// <summary>
        /// Generic form for any T; a value whose ToString names no field of its type gives that text.
        /// </summary>
        public static string GetEnumDescription<T>(this T enumValue)
        {
            string str = enumValue.ToString();
            System.Reflection.FieldInfo field = enumValue.GetType().GetField(str);
            if (field == null) return str;
            object[] objs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false); //获取描述属性
            if (objs.Length == 0)  //当描述属性没有时，直接返回名称
                return str;
            System.ComponentModel.DescriptionAttribute descriptionAttribute = (System.ComponentModel.DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;

        }
        /// <summary>
        /// 获取描述属性值
        /// </summary>
        /// <typeparam name="T">枚举名称</typeparam>
        /// <param name="value">枚举值</param>
        /// <returns></returns>
        public static string GetEnumDescription<T>(this int value)
        {
            try
            {
                Type type = typeof(T); // 获取type类型
                if (!type.IsEnum)
                {
                    return "T must be an enumerated type";
                }
                else
                {
                    return (((T)Enum.ToObject(type, value))).GetEnumDescription<T>();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
