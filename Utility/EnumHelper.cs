using System;
using System.ComponentModel;
using System.Reflection;

namespace Utility
{
    public class EnumHelper
    {
        /// <summary>
        /// The [Description] text of an enum member, or its name where it has none.
        /// </summary>
        public static String GetEnumDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
