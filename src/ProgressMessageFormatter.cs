using System;

namespace SuperMap.Desktop
{
    /// <summary>
    /// 自定义消息
    /// </summary>
    public class ProgressMessageFormatter : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// 格式化
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public object GetFormat(Type type)
        {
            // Returning this for ICustomFormatter makes string.Format call Format below for every
            // placeholder; any other type gets null, so the default formatting takes over.
            if (type == typeof(ICustomFormatter))
            {
                return this;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 格式化字符串
        /// </summary>
        /// <param name="format"></param>
        /// <param name="arg"></param>
        /// <param name="formatProvider"></param>
        /// <returns></returns>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // Any format specifier is ignored and only ToString is used; a null argument throws
            // here.
            return arg.ToString();
        }
    }
}
