using System;

namespace Common.Helper.Extention
{
    public static class Extensions
    {
        /// <summary>
        /// Ticks to DateTime; null stays null
        /// </summary>
        public static DateTime? ToDatetimeOrNull(this long? ticks)
        {
            return ticks.HasValue ? new DateTime(ticks.Value) : (DateTime?)null;
        }

        /// <summary>
        /// Ticks of a time of day to TimeSpan
        /// </summary>
        public static TimeSpan ToTimeSpan(this long ticks)
        {
            return new TimeSpan(ticks);
        }

        public static T ToEnum<T>(this int value) where T : struct, System.Enum
        {
            return (T)System.Enum.ToObject(typeof(T), value);
        }

        public static T? ToEnumOrNull<T>(this int? value) where T : struct, System.Enum
        {
            return value.HasValue ? value.Value.ToEnum<T>() : (T?)null;
        }

        /// <summary>
        /// Day number, from Sunday = 0 to Saturday = 6
        /// </summary>
        public static int ToInt(this DayOfWeek day)
        {
            return (int)day;
        }
    }
}
