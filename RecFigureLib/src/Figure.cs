/*
 * Classifies a closed outline, given as an ordered list of Line segments, into a FIGURE_TYPE, and
 * offers static helpers that snap vertex coordinates. The constructor copies the lines and runs
 * set_type once. set_type branches on the line count and then walks a chain of is_* predicates,
 * and the first predicate that holds decides the type. Each corner test reads the angle at the
 * point where one line ends, measured toward the end of the next line. The lines must therefore
 * run head to tail in order, as adjust_figure_by_order arranges them from a vertex list. Length
 * tests read MIN_THRED_EQUAL_LONG either as a percentage or as an absolute difference, depending
 * on the predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RecFigureLib;
using System.Windows;

namespace RecFigureLib
{
    public class Figure
    {
        /// <summary>
        /// Length tolerance: equal_line and is_isosceles_triangle read it as 30 percent of a side
        /// length, while is_rectangle and is_parallelogram compare it directly with a length
        /// difference.
        /// </summary>
        private const double MIN_THRED_EQUAL_LONG = 30;
        /// <summary>
        /// Tolerance for comparing two corner values from RecCommon.get_include_angle in
        /// is_isosceles_trapezoid.
        /// </summary>
        private const double MAX_THRED_IS_TP_ANGLE = 15;
        /// <summary>
        /// Allowed deviation from a right angle, in degrees wherever arc_to_angle is applied;
        /// is_right_trapezoid also uses it to compare line directions from RecCommon.get_angle.
        /// </summary>
        private const double MAX_THRED_ANGLE_RANGE = 10;
        /// <summary>
        /// Distance on one axis within which adjust_point_coord snaps that coordinate of p2 onto
        /// p1.
        /// </summary>
        private const double MAX_THRED_EQUAL_COORD = 30;

        public enum FIGURE_TYPE
        {
            TRIANGLE,
            EQUILATERAL_TRIANGLE,
            ISOSCELES_TRIANGLE,

            QUADRILATERAL,
            SQUARE,
            RECTANGLE,
            RHOMBUS,
            PARALLELOGRAM,
            ISOSCELES_TRAPEZOID,
            RIGHT_TRAPEZOID,

            POLYGON,
            REGULAR_POLYGON,

            CIRCLE,
            ELLIPSE,

            OTHER
        }
        /// 图形包含的线
        private List<Line> m_lines = null;
        /// 图形类型
        private FIGURE_TYPE m_type;

        private Figure()
        {
            m_lines = new List<Line>();
            m_type = FIGURE_TYPE.OTHER;
        }

        /// <summary>
        /// Copies the list, so later changes to the caller's list do not alter this figure, though
        /// the Line objects themselves are shared; the type is decided here once and logged to the
        /// console.
        /// </summary>
        public Figure(List<Line> lines) : this()
        {
            m_lines = new List<Line>(lines);

            set_type();
            Console.WriteLine("figure: {0}", m_type.ToString());
        }

        public void set_type()
        {
            // Three lines are tested equilateral then isosceles, four walk the quadrilateral
            // chain, more than four test for equal sides, one line tests circle then ellipse, and
            // zero or two lines stay OTHER.
            if (m_lines.Count == 3)
            {
                if (is_equilateral_triangle())
                    m_type = FIGURE_TYPE.EQUILATERAL_TRIANGLE;
                else if (is_isosceles_triangle())
                    m_type = FIGURE_TYPE.ISOSCELES_TRIANGLE;
                else
                    m_type = FIGURE_TYPE.TRIANGLE;
            }
            else if (m_lines.Count == 4)
            {
                // Order decides overlaps: a rhombus with sides 100, 100, 100, 100 also meets
                // is_parallelogram's opposite-side rule, so it is kept a rhombus only because
                // is_rhombus runs first.
                if (is_square(m_lines))
                    m_type = FIGURE_TYPE.SQUARE;
                else if (is_rectangle(m_lines))
                    m_type = FIGURE_TYPE.RECTANGLE;
                else if (is_rhombus())
                    m_type = FIGURE_TYPE.RHOMBUS;
                else if (is_parallelogram())
                    m_type = FIGURE_TYPE.PARALLELOGRAM;
                else if (is_isosceles_trapezoid())
                    m_type = FIGURE_TYPE.ISOSCELES_TRAPEZOID;
                else if (is_right_trapezoid())
                    m_type = FIGURE_TYPE.RIGHT_TRAPEZOID;
                else
                    m_type = FIGURE_TYPE.QUADRILATERAL;
            }
            else if(m_lines.Count > 4)
            {
                if (is_regular_polygon())
                    m_type = FIGURE_TYPE.REGULAR_POLYGON;
                else
                    m_type = FIGURE_TYPE.POLYGON;
            }
            else if(m_lines.Count == 1)
            {
                // Both is_circle and is_ellipse return false, so a single line always ends as
                // OTHER.
                if (is_circle())
                    m_type = FIGURE_TYPE.CIRCLE;
                else if (is_ellipse())
                    m_type = FIGURE_TYPE.ELLIPSE;
                else
                    m_type = FIGURE_TYPE.OTHER;
            }
            else
                m_type = FIGURE_TYPE.OTHER;
        }

        /// <summary>
        /// Returns the type fixed by the last set_type call.
        /// </summary>
        public FIGURE_TYPE get_type()
        {
            return m_type;
        }

        public bool is_triangle()
        {
            if(m_lines.Count == 3)
            {
                return true;
            }

            return false;
        }

        public bool is_equilateral_triangle()
        {
            if(is_triangle() && equal_line(m_lines))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when exactly one of the three side pairs is within 30 percent of the first
        /// side's length, so all pairs close or two pairs close both fail. The tolerance is always
        /// taken from side 0. For lengths 100, 110, 200 the tolerance is 30, only 100/110 passes,
        /// and the triangle is isosceles; for 100, 125, 150 two pairs pass and it is not.
        /// </summary>
        public bool is_isosceles_triangle()
        {
            if(is_triangle())
            {
                //find most similar
                double line0_length = m_lines[0].get_length();
                double line1_length = m_lines[1].get_length();
                double line2_length = m_lines[2].get_length();

                if (Math.Abs(line0_length - line1_length) <= (MIN_THRED_EQUAL_LONG * line0_length) / 100
                    && Math.Abs(line0_length - line2_length) > (MIN_THRED_EQUAL_LONG * line0_length) / 100 
                    && Math.Abs(line1_length - line2_length) > (MIN_THRED_EQUAL_LONG * line0_length) / 100)
                {
                    return true;
                }

                if (Math.Abs(line0_length - line1_length) > (MIN_THRED_EQUAL_LONG * line0_length) / 100
                   && Math.Abs(line0_length - line2_length) > (MIN_THRED_EQUAL_LONG * line0_length) / 100
                   && Math.Abs(line1_length - line2_length) <= (MIN_THRED_EQUAL_LONG * line0_length) / 100)
                {
                    return true;
                }

                if (Math.Abs(line0_length - line1_length) > (MIN_THRED_EQUAL_LONG * line0_length) / 100
                    && Math.Abs(line0_length - line2_length) <= (MIN_THRED_EQUAL_LONG * line0_length) / 100
                    && Math.Abs(line1_length - line2_length) > (MIN_THRED_EQUAL_LONG * line0_length) / 100)
                {
                    return true;
                }

            }

            return false;
        }

        public static bool is_quadrangle(List<Line> lines)
        {
            if(lines.Count == 4)
            {
                return true;
            }

            return false;
        }

        public static bool is_square(List<Line> lines)
        {
            double angle_0 = arc_to_angle(get_include_angle(lines[0].get_start_point(), lines[0].get_end_point(), lines[1].get_end_point()));
            if(is_quadrangle(lines) && equal_line(lines)
                && Math.Abs(angle_0 - 90) <= MAX_THRED_ANGLE_RANGE)
            {
                return true;
            }

            return false;
        }

        public static bool is_rectangle(List<Line> lines)
        {
            if(is_quadrangle(lines))
            {
                double angle_0 = arc_to_angle(get_include_angle(lines[0].get_start_point(), lines[0].get_end_point(), lines[1].get_end_point()));
                double angle_1 = arc_to_angle(get_include_angle(lines[1].get_start_point(), lines[1].get_end_point(), lines[2].get_end_point()));
                double angle_2 = arc_to_angle(get_include_angle(lines[2].get_start_point(), lines[2].get_end_point(), lines[3].get_end_point()));
                double angle_3 = arc_to_angle(get_include_angle(lines[3].get_start_point(), lines[3].get_end_point(), lines[0].get_end_point()));

                if (Math.Abs(angle_0 - 90) <= MAX_THRED_ANGLE_RANGE
                    && Math.Abs(angle_1 - 90) <= MAX_THRED_ANGLE_RANGE
                    && Math.Abs(angle_2 - 90) <= MAX_THRED_ANGLE_RANGE
                    && Math.Abs(angle_3 - 90) <= MAX_THRED_ANGLE_RANGE
                    && Math.Abs(lines[0].get_length() - lines[1].get_length()) > MIN_THRED_EQUAL_LONG)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sides equal within 30 percent, with corner 0 more than 10 degrees from a right angle;
        /// like is_square, it reads m_lines[1] before the count check.
        /// </summary>
        public bool is_rhombus()
        {
            double angle = arc_to_angle(get_include_angle(m_lines[0].get_start_point(), m_lines[0].get_end_point(), m_lines[1].get_end_point()));
            if (is_quadrangle(m_lines) && equal_line(m_lines)
                && Math.Abs(angle - 90) > MAX_THRED_ANGLE_RANGE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Corner 0 must not be near a right angle, and opposite sides 0/2 and 1/3 must each differ
        /// by at most 30 in absolute length; line directions are not compared.
        /// </summary>
        public bool is_parallelogram()
        {
            double angle = arc_to_angle(get_include_angle(m_lines[0].get_start_point(), m_lines[0].get_end_point(), m_lines[1].get_end_point()));
            if (is_quadrangle(m_lines) && Math.Abs(angle - 90) > MAX_THRED_ANGLE_RANGE
                && Math.Abs(m_lines[0].get_length() - m_lines[2].get_length()) <= MIN_THRED_EQUAL_LONG
                && Math.Abs(m_lines[1].get_length() - m_lines[3].get_length()) <= MIN_THRED_EQUAL_LONG)
            {
                return true;
            }

            return false;
        }

        public bool is_isosceles_trapezoid()
        {
            double angle0 = RecCommon.get_include_angle(m_lines[0].get_end_point(), m_lines[0].get_start_point(), m_lines[3].get_start_point());
            double angle1 = RecCommon.get_include_angle(m_lines[0].get_start_point(), m_lines[0].get_end_point(), m_lines[1].get_end_point());
            double angle2 = RecCommon.get_include_angle(m_lines[1].get_start_point(), m_lines[1].get_end_point(), m_lines[2].get_end_point());
            double angle3 = RecCommon.get_include_angle(m_lines[2].get_start_point(), m_lines[2].get_end_point(), m_lines[3].get_end_point());
            Console.WriteLine("angle0:" + angle0);
            Console.WriteLine("angle1:" + angle1);
            Console.WriteLine("angle2:" + angle2);
            Console.WriteLine("angle3:" + angle3);

            if (Math.Abs(angle0 - angle1) <= MAX_THRED_IS_TP_ANGLE
                && Math.Abs(angle2 - angle3) <= MAX_THRED_IS_TP_ANGLE
                && Math.Abs(angle0 - 90) > MAX_THRED_ANGLE_RANGE)
                {
                    return true;
                }             
                else if (Math.Abs(angle0 - angle3) <= MAX_THRED_IS_TP_ANGLE
                    && Math.Abs(angle1 - angle2) <= MAX_THRED_IS_TP_ANGLE
                    && Math.Abs(angle0 - 90) > MAX_THRED_ANGLE_RANGE)
                {
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Needs at least one corner within 10 degrees of a right angle, plus exactly one pair of
        /// opposite sides whose RecCommon.get_angle values lie within MAX_THRED_ANGLE_RANGE of each
        /// other; if both pairs or neither pair match, it returns false.
        /// </summary>
        public bool is_right_trapezoid()
        {
            double angle0 = arc_to_angle(get_include_angle(m_lines[0].get_start_point(), m_lines[0].get_end_point(), m_lines[1].get_end_point()));
            double angle1 = arc_to_angle(get_include_angle(m_lines[1].get_start_point(), m_lines[1].get_end_point(), m_lines[2].get_end_point()));
            double angle2 = arc_to_angle(get_include_angle(m_lines[2].get_start_point(), m_lines[2].get_end_point(), m_lines[3].get_end_point()));
            double angle3 = arc_to_angle(get_include_angle(m_lines[3].get_start_point(), m_lines[3].get_end_point(), m_lines[0].get_end_point()));

            if(Math.Abs(angle0 - 90) <= MAX_THRED_ANGLE_RANGE
                || Math.Abs(angle1 - 90) <= MAX_THRED_ANGLE_RANGE
                || Math.Abs(angle2 - 90) <= MAX_THRED_ANGLE_RANGE
                || Math.Abs(angle3 - 90) <= MAX_THRED_ANGLE_RANGE)
                {
                    if(Math.Abs(RecCommon.get_angle(m_lines[0]) - RecCommon.get_angle(m_lines[2])) <= MAX_THRED_ANGLE_RANGE
                        && Math.Abs(RecCommon.get_angle(m_lines[1]) - RecCommon.get_angle(m_lines[3])) > MAX_THRED_ANGLE_RANGE)
                        {
                            return true;
                        }
                    else if (Math.Abs(RecCommon.get_angle(m_lines[0]) - RecCommon.get_angle(m_lines[2])) > MAX_THRED_ANGLE_RANGE
                        && Math.Abs(RecCommon.get_angle(m_lines[1]) - RecCommon.get_angle(m_lines[3])) <= MAX_THRED_ANGLE_RANGE)
                    {
                        return true;
                    }
                }


            return false;
        }

        public bool is_polygon()
        {
            if(m_lines.Count > 4)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// More than four lines, all within 30 percent of one another in length.
        /// </summary>
        public bool is_regular_polygon()
        {
            if(is_polygon() && equal_line(m_lines))
            {
                return true;
            }

            return false;
        }

        public bool is_circle()
        {
            return false;
        }

        public bool is_ellipse()
        {
            return false;
        }

        //判断线是否全等
        public static bool equal_line(List<Line> lines)
        {
            // Compares each line with itself and with every later line, using 30 percent of the
            // earlier line's length as tolerance, and returns false at the first pair outside it.
            // For 100, 120, 135 the tolerance from 100 is 30, so 135 fails; a list of zero or one
            // line returns true because the outer loop never runs.
            int line_num = lines.Count;
            for(int i = 0; i < line_num - 1; i++)
            {
                double compare_l = lines[i].get_length();
                for(int j = i; j < line_num; j++)
                {
                    double to_compare_l = lines[j].get_length();
                    if(Math.Abs(compare_l - to_compare_l) > (MIN_THRED_EQUAL_LONG * compare_l) / 100)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the angle at cen between the rays toward first and second, in radians from 0 to
        /// pi, as the arccosine of the normalised dot product. For first (1,0), cen (0,0), second
        /// (0,1) the dot product is 0, giving pi/2, which arc_to_angle turns into 90. A zero-length
        /// ray returns -1, about -57.3 degrees after conversion, so right-angle tests treat it as
        /// not right.
        /// </summary>
        public static double get_include_angle(Point first, Point cen, Point second)
        {
            double diff1_x = first.X - cen.X;
            double diff2_x = second.X - cen.X;

            double diff1_y = first.Y - cen.Y;
            double diff2_y = second.Y - cen.Y;

            double denominator = (double)Math.Sqrt(diff1_x * diff1_x + diff1_y * diff1_y) * (double)Math.Sqrt(diff2_x * diff2_x + diff2_y * diff2_y);
            if (denominator == 0)
                return -1;

            double angle = (double)Math.Acos((diff1_x * diff2_x + diff1_y * diff2_y) / denominator);

            return angle;
        }

        public static void adjust_triangle(Point p1, Point p2,Point p3,FIGURE_TYPE type)
        {
        }

        public static Point get_mid_point(Point p1, Point p2)
        {
            return new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
        }

        /// <summary>
        /// Only a four-line list typed as RECTANGLE is changed; any other type or count leaves the
        /// lines untouched.
        /// </summary>
        public static void adjust_quadrangle(List<Line> lines, FIGURE_TYPE type)
        {
            if (lines.Count != 4)
                return;

            if(type == FIGURE_TYPE.RECTANGLE)
            {
                force_adjust_point_coord(lines);
            }
        }

        /// <summary>
        /// Aligns each line's start point with the start of the line before it. If the vertical
        /// offset is at least the horizontal one, the start takes the previous x, so it sits
        /// straight above or below; otherwise it takes the previous y. Each step reads the already
        /// moved previous start, so the corrections chain from lines[0], which never moves. For a
        /// previous start (0,0) and a start (5,100), the new start is (0,100).
        /// </summary>
        public static void force_adjust_point_coord(List<Line> lines)
        {
            int line_num = lines.Count;
            for(int i = 1;i < line_num;i++)
            {
                double point1_x = lines[i - 1].get_start_point().X;
                double point1_y = lines[i - 1].get_start_point().Y;
                double point2_x = lines[i].get_start_point().X;
                double point2_y = lines[i].get_start_point().Y;

                double abs_x = Math.Abs(point1_x - point2_x);
                double abs_y = Math.Abs(point1_y - point2_y);

                if (abs_x <= abs_y)
                    lines[i].set_start_point(new Point(point1_x, point2_y));
                else if (abs_x > abs_y)
                    lines[i].set_start_point(new Point(point2_x, point1_y));
            }
        }

        // 调整p2 的坐标
        // 保证p1 p2 x y坐标至少有一个相等
        // 误差在 30个像素之内
        public static bool adjust_point_coord(Point p1, ref Point p2)
        {
            // p2 is passed by ref and Point is a struct, so only the caller's p2 changes. One axis
            // is snapped only when it is within 30 and the other is not. For example, p1 (0,0) and
            // p2 (20,100) make p2 (0,100) and return true; both close or both far return false
            // with p2 unchanged.
            double abs_x = Math.Abs(p1.X - p2.X);
            double abs_y = Math.Abs(p1.Y - p2.Y);
            if (abs_x <= MAX_THRED_EQUAL_COORD && abs_y > MAX_THRED_EQUAL_COORD)
            {
                p2.X = p1.X;
                return true;
            }
            else if(abs_x > MAX_THRED_EQUAL_COORD && abs_y <= MAX_THRED_EQUAL_COORD)
            {
                p2.Y = p1.Y;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts radians to degrees, e.g. pi/2 becomes 90.
        /// </summary>
        public static double arc_to_angle(double arc)
        {
            return arc * 180 / Math.PI;
        }

        //根据顶点顺序调整形成图形的线
        public static bool adjust_figure_by_order(List<Line> figure,List<Point> points)
        {
            // Line i is set to run from points[i] to points[i+1], so n lines need exactly n+1
            // points; any other count returns false before anything changes.
            if (figure.Count + 1 != points.Count)
                return false;

            int line_num = figure.Count;
            for(int i=0 ; i < line_num; i++)
            {
                figure[i].set_start_point(points[i]);
                figure[i].set_end_point(points[i + 1]);
            }

            return true;
        }

        
    }
}
