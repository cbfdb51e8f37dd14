/*
 * Encodes the area item of a PointItem into the fixed-width text message and parses it back.
 * OnAreaMessage appends a three-digit operation code, ten coordinates and, unless the operation is
 * DownToScreen, six matrix values. CreateAreaItem reads the same layout starting at offset 27.
 * Every number goes through a caller-supplied DoubleWrapper, whose 8-character form is four
 * integer digits, three thousandths digits and a sign character. Each Init call overwrites the
 * wrapper's state, so a value must be read or written before the next Init.
 */
namespace GardeFenParser.StringEx
{
    using ZalvaLor;
    using ZalvaLor.Area;
    using System;
    using System.Text;
    using System.Windows.Media;

    class AreaMessageUtil
    {
        /// <summary>
        /// The offset of 27, plus 3 operation characters, plus 10 coordinates × 8 characters, gives
        /// 110, the minimum length for a parsable area.
        /// </summary>
        private const int AREA_POINTS_LEN = 110;
        /// <summary>
        /// 110 plus 6 matrix values × 8 characters gives 158, the length needed before the matrix
        /// is read.
        /// </summary>
        private const int AREA_MATRIX_LEN = 158;

        private static readonly int SPECIAL_START = 27;

        #region [ CreateAreaMessage ]

        /// <summary>
        /// Returns false and writes nothing when the item has no area. Otherwise it writes 83
        /// characters, or 131 when the matrix follows.
        /// </summary>
        public static bool OnAreaMessage(DoubleWrapper wraper, StringBuilder msg, PointItem item)
        {
            AreaItem area = item.Area;
            if (null == area) { return false; }

            msg.Append(EnumUtil.GetEnumStr3(area.Operate));

            wraper.Init(area.X1);
            wraper.To8String(msg);

            wraper.Init(area.Y1);
            wraper.To8String(msg);

            wraper.Init(area.X2);
            wraper.To8String(msg);

            wraper.Init(area.Y2);
            wraper.To8String(msg);

            wraper.Init(area.X3);
            wraper.To8String(msg);

            wraper.Init(area.Y3);
            wraper.To8String(msg);

            wraper.Init(area.X4);
            wraper.To8String(msg);

            wraper.Init(area.Y4);
            wraper.To8String(msg);

            wraper.Init(area.X5);
            wraper.To8String(msg);

            wraper.Init(area.Y5);
            wraper.To8String(msg);

            // DownToScreen messages end after the points. CreateAreaItem mirrors this by not
            // reading a matrix for that operation.
            if (AreaItem.AreaOperate.DownToScreen == area.Operate) { return true; }

            CreateMatrixMessage(wraper, msg, area.MoveMatrix);
            return true;
        }


        #region [ CreateCmdString ]

        public static bool CreateAreaItem(DoubleWrapper wraper, string str, PointItem item)
        {
            // Strings that are too short are rejected before item.Area is touched, so a failed
            // parse leaves the item unchanged.
            bool ret = (str.Length >= AREA_POINTS_LEN);
            if (!ret) { return false; }

            // From here on the method only returns true, so item.Area is set even when the matrix
            // is skipped.
            AreaItem area = new AreaItem();
            item.Area = area;

            int begin = SPECIAL_START;
            var oper = MessageUtil.GetIntBy3Char(str, begin);
            begin += 3;
            // The code is cast to AreaOperate without a range check, so an unknown number passes
            // through as an undeclared enum value.
            area.Operate = (AreaItem.AreaOperate)oper;

            wraper.Init(str, begin);
            begin += 8;
            area.X1 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.Y1 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.X2 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.Y2 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.X3 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.Y3 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.X4 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.Y4 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.X5 = wraper.Value;

            wraper.Init(str, begin);
            begin += 8;
            area.Y5 = wraper.Value;

            if (AreaItem.AreaOperate.DownToScreen == area.Operate) { return true; }

            // A string between 110 and 157 characters long still returns true, leaving MoveMatrix
            // as AreaItem created it.
            ret = (str.Length >= AREA_MATRIX_LEN);
            if (!ret) { return true; }

            AddMatrix(wraper, str, area, begin);

            return true;
        }

        #endregion


        #region [ Matrix ]

        /// <summary>
        /// Writes the six components in the order AddMatrix reads them back: M11, M12, M21, M22,
        /// OffsetX, OffsetY.
        /// </summary>
        private static void CreateMatrixMessage(DoubleWrapper wraper, StringBuilder msg, Matrix matrix)
        {
            Append(wraper, msg, matrix.M11);
            Append(wraper, msg, matrix.M12);
            Append(wraper, msg, matrix.M21);
            Append(wraper, msg, matrix.M22);
            Append(wraper, msg, matrix.OffsetX);
            Append(wraper, msg, matrix.OffsetY);
        }

        private static void Append(DoubleWrapper wraper, StringBuilder msg, double val)
        {
            wraper.Init(val);
            wraper.To8String(msg);
        }

        /// <summary>
        /// Reads six consecutive 8-character slots from begin. A slot that fails to parse yields
        /// 0.0 and does not stop the rest.
        /// </summary>
        public static void AddMatrix(DoubleWrapper wraper, string str, AreaItem area, int begin)
        {
            area.MoveMatrix.M11 = GetDouble(wraper, str, begin);
            begin += 8;

            area.MoveMatrix.M12 = GetDouble(wraper, str, begin);
            begin += 8;

            area.MoveMatrix.M21 = GetDouble(wraper, str, begin);
            begin += 8;

            area.MoveMatrix.M22 = GetDouble(wraper, str, begin);
            begin += 8;

            area.MoveMatrix.OffsetX = GetDouble(wraper, str, begin);
            begin += 8;

            area.MoveMatrix.OffsetY = GetDouble(wraper, str, begin);
        }

        private static double GetDouble(DoubleWrapper wraper, string str, int begin)
        {
            bool ret = wraper.Init(str, begin);
            if (!ret) { return 0.0; }

            return wraper.Value;
        }

        #endregion
        #endregion
    }
    /// <summary>
    /// Fixed-point codec for one number in 8 characters: IntegerPart (0 to 9999), DecimalPart (0 to
    /// 999 thousandths) and LessThanZero for the sign. Magnitude and sign are kept separately.
    /// </summary>
    public class DoubleWrapper
    {
        public const int STRING_LEN = 8;

        public bool LessThanZero { get; set; }

        public short IntegerPart { get; set; }

        public short DecimalPart { get; set; }


        /// <summary>
        /// Rounds half away from zero to thousandths. For example, 3.14159 + 0.0005 = 3.14209 gives
        /// 3 and 142, and -2.5 - 0.0005 = -2.5005 gives 2, 500 and LessThanZero. A magnitude that
        /// reaches 10000 after rounding returns false, and IntegerPart and DecimalPart then keep
        /// their earlier values.
        /// </summary>
        public bool Init(double val)
        {
            if (val >= 10000) { return false; }

            if (val < 0.0)
            {
                LessThanZero = true;
                val -= 0.0005;
            }
            else
            {
                LessThanZero = false;
                if (val > 0.0) { val += 0.0005; }
            }

            if (val >= 10000 || val <= -10000) { return false; }

            // The cast truncates toward zero and Abs drops the sign, which LessThanZero holds
            // instead. The C# remainder takes the dividend's sign, hence the second Abs.
            IntegerPart = (short)System.Math.Abs((short)val);
            double z = val % 1;
            DecimalPart = (short)System.Math.Abs((short)(z * 1000));

            return true;
        }

        /// <summary>
        /// Needs 8 characters from begin. The two parts are overwritten first, so a sign character
        /// other than '0' or '1' returns false after they have already changed.
        /// </summary>
        public bool Init(string str, int begin)
        {
            bool ret = (str.Length >= (begin + STRING_LEN));
            if (!ret) { return false; }

            this.IntegerPart = (short)MessageUtil.GetIntBy4Char(str, begin);
            begin += 4;

            this.DecimalPart = (short)MessageUtil.GetIntBy3Char(str, begin);
            begin += 3;

            bool b1 = (str[begin] == '0');
            if (b1) {
                this.LessThanZero = false;
            }
            else {
                bool b2 = (str[begin] == '1');
                if (b2) {
                    this.LessThanZero = true;
                }
                else {
                    return false;
                }
            }

            return true;
        }

        public double Value {
            get {
                // For example, 2 and 500 with LessThanZero give -2.5, while zero with the flag set
                // gives 0.0.
                double val = IntegerPart + (DecimalPart / 1000.0);
                if (this.LessThanZero) { return (0.0 - val); }

                return val;
            }
        }

        /// <summary>
        /// Output is exactly 8 characters only while the parts stay in the ranges Init(double)
        /// guarantees. For example, 3.142 is written as 00031420.
        /// </summary>
        public void To8String(StringBuilder sb)
        {
            sb.AppendFormat("{0:D4}", IntegerPart);
            sb.AppendFormat("{0:D3}", DecimalPart);

            if (LessThanZero) {
                sb.Append("1");
            }
            else {
                sb.Append("0");
            }
        }
    }
}
