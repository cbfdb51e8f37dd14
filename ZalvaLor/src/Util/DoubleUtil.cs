using System;

namespace ZalvaLor.Util
{   
    /// <summary>
    /// 描述双精度浮点数的工具类
    /// </summary>
    class DoubleUtil
    {
        /// <summary>
        /// 格式化双精度浮点数
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static double ChangeDoubleValue(double val)
        {
            // Rounds to three decimals, e.g. 12.34567 becomes 12.346; exact midpoints go to the
            // even digit.
            return Math.Round(val, 3);
        }

        private DoubleUtil()
        {
        }
    }
}
