/*
 * Reads the Description attribute text from an enum value's member, and returns null when no
 * member matches or the member has no such attribute.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace PririVo.Tricks.Extensions
{
    public static class EnumExtensions
    {
        public static string GetDescription<T>(this T enumValue) where T : Enum
        {
            // ToString gives the member name; an undefined number such as 5 or a combined flags
            // value matches no member.
            var memInfo = enumValue.GetType().GetMember(enumValue.ToString()).FirstOrDefault();
            if (memInfo == null)
            {
                return null;
            }

            return memInfo.GetCustomAttribute<DescriptionAttribute>()?.Description;
        }
    }
}
