/*
 * Static geometry helpers that turn a sampled pen stroke into straight segments, assemble linked
 * segments into closed polygons, snap near-regular polygons to exact shapes, and test point lists
 * for circles, ellipses, straight lines and arrows. get_lines cuts a stroke at corners found by
 * is_inflection, merges segments with same_line and links neighbours to each other in both
 * directions. find_figure and add_joined_line follow those links to gather a figure, and is_closed
 * with an out list orders that figure into a closed vertex list. That list is handed to
 * figure_correction, which rewrites the vertices in place. The only shared state is a static id
 * counter behind a lock, and distances are in the units of the point coordinates with angles in
 * degrees unless converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common;

namespace RecFigureLib
{
    // 直线内部最大拐点角度容差
    // （注：通过定义该角度，可去除一定误差产生的影响）
    //　定义为40度
    public class RecCommon
    {
        /// <summary>
        /// Turning angles (180 minus the interior angle at a vertex) below this value mean the
        /// stroke continues straight; is_inflection uses it with MAX_ANGLE_INFLECTION to form three
        /// bands, so with 40 and 90 a turn of 30 continues the line, 120 is a corner and 60 is left
        /// undecided. MAX_POINT_TO_CENTER_DIS and MAX_POINT_TO_CENTER_DIS_ELLIPSE are divided by
        /// 100 where used, so they act as percentages.
        /// </summary>
        public const double MIN_ANGLE_INFLECTION = 40;
        //　拐点记录的最大角容差
        public const double MAX_ANGLE_INFLECTION = 90;
        // 再判断拐点的最大夹角差
        public const double MAX_ANGLE_REJUDGE_INFLECTION = 10;
        // 直线连接点连接的最大距离
        public const double MAX_DIS_JOINED_LINES = 40;
        // 识别出直线的最小直线长度
        public const double MIN_LENGTH_OF_LINE = 30;
        // 识别出直线的最小长度占总长度的比率
        public const double MIN_LENGTH_RATE_OF_LINE = 30;
        // 判断是否为在同一平台上的直线所允许的最小夹角
        public const double MIN_ANGLE_SAME_LINE = 20;
        // 判断最大夹角
        public const double MAX_ANGLE_SAME_LINE = 25;
        // 圆判断的最大点到中心点的容差
        public const double MAX_POINT_TO_CENTER_DIS = 20;
        //　椭圆判断的最大点到中心点的容差
        public const double MAX_POINT_TO_CENTER_DIS_ELLIPSE = 10;
        //　判断等边的最大角度差
        public const double MIN_THRED_EQUAL_LONG_RATE = 20;
        //　最小直线识别长度
        public const double MIN_LINE_LENGTH = 100;
        // 直线　小于这个点到直线的距离是即判断为直线
        public const double MAX_POINT_LINE_DIS = 10;
        // 箭头最大长度值
        public const int MAX_ARROW_LENGTH = 130;
        // 可以用于保证，唯一ｉｄ
        private static int ID = 0;
        // 获取唯一ｉｄ
        private static object LOCK = new object();
        public static int get_id()
        {
            // The lock makes the read and the increment one step, so threads calling at the same
            // time never receive the same value; the first call returns 0.
            lock (LOCK)
            {
                return ID++;
            }
        }

        // 将传入的点分割为直线
        public static List<Line> get_lines(List<Point> points)
        {
            // Each pass extends the current segment to points[i-1] and asks is_inflection whether
            // points[i] turns away. A confirmed corner closes the segment only if it is long
            // enough; otherwise the corner is ignored and the same segment keeps its start and
            // grows.
            List<Line> lines = new List<Line>();
            int count = points.Count;
            // Three or fewer points return null rather than an empty list, so callers must test
            // for null; longer strokes return a list, possibly empty.
            if (count <= 3)
            {
                return null;
            }
            //直线
            Line line = new Line();
            line.set_start_point(points[0]);
            // Set when is_inflection returns 2 (a turn between the two thresholds); the next pass
            // then decides using two points instead of one.
            bool flag_receive_end_point = false;
            //最小识别直线的长度
            double min_line_length = count * MIN_LENGTH_OF_LINE / MIN_LINE_LENGTH;
            // The loop starts at 2 because each pass needs points[i-1] as the segment end and
            // points[i] as the probe. The minimum segment length scales with the number of points
            // as count * 30 / 100, so a 200-point stroke needs segments of at least 60 and a
            // 50-point stroke only 15.
            for (int i = 2; i < count; i++)
            {
                // Deferred case: the segment still ends at points[i-2], set on the previous pass,
                // and the two-point is_inflection decides whether points[i-1] and points[i]
                // together confirm a corner there, which is why the new segment starts at
                // points[i-2].
                if (flag_receive_end_point)
                {
                    //是拐点
                    if (is_inflection(line, points[i - 1], points[i]))
                    {
                        //直线识别的最小长度
                        if (line.get_length() >= min_line_length)
                        {
                            //查看此直线与上一个直线是否一样，如果是一致的，就接起来
                            if (lines.Count != 0
                                && same_line(line, lines.Last()))
                            {
                                // A segment that repeats the previous direction, or is tiny beside
                                // it, is absorbed: the previous segment is extended to this end,
                                // and remove_joined_line is called with the absorbed segment, the
                                // one add_joined_line registered on that neighbour when it was
                                // started.
                                lines.Last().set_end_point(line.get_end_point());
                                lines.Last().remove_joined_line(line);
                            }
                            else
                            {
                                lines.Add(line);
                            }
                            // The next segment starts at the corner and is registered with
                            // add_joined_line on the last kept segment and vice versa;
                            // get_joined_lines on these segments is what add_joined_line below
                            // walks.
                            line = new Line();
                            line.set_start_point(points[i - 2]);
                            lines.Last().add_joined_line(line);
                            line.add_joined_line(lines.Last());
                        }
                    }
                    // Clearing the flag and skipping the rest of the pass leaves the segment end
                    // unchanged until the next pass sets it. If the segment was too short, the
                    // corner is simply dropped and the segment continues from its old start.
                    flag_receive_end_point = false;
                    continue;
                }
                //记录直线
                line.set_end_point(points[i - 1]);
                //判断是否为拐点
                int status_ = is_inflection(line, points[i]);
                //接收为拐点
                if (0 == status_)
                {
                    //直线识别的最小长度
                    if (line.get_length() >= min_line_length)
                    {
                        //查看此直线与上一个直线是否一样，如果是一致的，就接起来
                        if (lines.Count != 0
                            && same_line(line, lines.Last()))
                        {
                            // Same merge as in the deferred branch, here with the corner at
                            // points[i-1] rather than points[i-2].
                            lines.Last().set_end_point(line.get_end_point());
                            lines.Last().remove_joined_line(line);
                        }
                        else
                        {
                            lines.Add(line);
                        }
                        line = new Line();
                        line.set_start_point(points[i - 1]);
                        lines.Last().add_joined_line(line);
                        line.add_joined_line(lines.Last());
                    }
                }
                //２点之间直线也不满足，则判定为直线的
                else if (2 == status_)
                {
                    // Undecided turn: the segment end stays at points[i-1], and the following pass
                    // judges points[i] together with points[i+1].
                    flag_receive_end_point = true;
                }
            }
            //最后一组点
            if (line.get_length() >= min_line_length && !line.get_end_point().Equals(new Point(0, 0)))
                lines.Add(line);
            else
            {
                // The trailing piece is kept only if it is long enough and its end is away from
                // (0,0); otherwise it is folded into the last kept segment by moving that
                // segment's end to the piece's end. With no kept segments the result is an empty
                // list.
                if (lines.Count != 0)
                {
                    lines.Last().set_end_point(line.get_end_point());
                    lines.Last().remove_joined_line(line);
                }
            }
            if (lines.Count >= 4)
            {
                // Four or more segments only produce a console message; the list is still returned
                // unchanged.
                Console.WriteLine("wrong");
            }
            return lines;
        }

        //判断图形
        public static List<Line> find_figure(List<Line> lines
            , List<Line> all_lines)
        {
            // The copy leaves the caller's list untouched; the result begins with the given
            // segments, even when all_lines is null or either list is empty.
            List<Line> figure = new List<Line>(lines);
            if (all_lines == null)
                return figure;
            int count = lines.Count;
            int count2 = all_lines.Count;
            if (count == 0 || count2 == 0)
                return figure;

            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < count2; j++)
                {
                    // For each given segment and each candidate joined to it, every segment
                    // reachable through the candidate's joined lists is appended. The candidate
                    // itself is added only if some visited segment lists it as a neighbour.
                    if (lines[i].is_joined(all_lines[j]))
                    {
                        add_joined_line(figure, all_lines[j]);
                    }
                }
            }
            return figure;
        }

        //添加一条关联直线
        public static void add_joined_line(List<Line> figure, Line line)
        {
            // Depth-first walk over joined links; is_list_contains_line compares ids, so a segment
            // already in figure is not visited again and a cycle such as a closed triangle ends
            // once its members are in the list. Recursion depth grows with the chain length.
            List<Line> lines = line.get_joined_lines();
            for (int i = 0; i < lines.Count; i++)
            {
                if (!is_list_contains_line(figure, lines[i]))
                {
                    figure.Add(lines[i]);
                    add_joined_line(figure, lines[i]);
                }

            }
        }
        //判断是否是闭合图形
        public static bool is_closed(List<Line> figure)
        {
            // 加入狠度在８以上的，都判断为非闭合图形
            if (figure.Count > 8 || figure.Count < 3)
                return false;
            // Fewer than 3 or more than 8 segments are rejected before any distance checks. The
            // figure counts as closed when each segment has exactly one other segment with an
            // endpoint within MAX_DIS_JOINED_LINES of its start and exactly one near its end.
            int size = figure.Count;
            for (int i = 0; i < size; i++)
            {
                Point start_p = figure[i].get_start_point();
                Point end_p = figure[i].get_end_point();
                int start_joined = 0;
                int end_joined = 0;
                for (int j = 0; j < size; j++)
                {
                    // Skipping by id rather than by index also skips any other entry holding a
                    // segment with the same id.
                    if (figure[i].get_id() == figure[j].get_id())
                        continue;
                    // Each other segment is counted for at most one end: if it is near the start,
                    // the end is not tested. In a triangle whose corners meet within 40, each side
                    // finds one side near its start and the other near its end, giving 1 and 1; a
                    // segment touching both ends of a very short side counts only toward
                    // start_joined, so that side fails.
                    if (get_point2point_dis(start_p, figure[j].get_start_point()) < MAX_DIS_JOINED_LINES
                        || get_point2point_dis(start_p, figure[j].get_end_point()) < MAX_DIS_JOINED_LINES)
                    {
                        ++start_joined;
                        continue;
                    }
                    else if (get_point2point_dis(end_p, figure[j].get_start_point()) < MAX_DIS_JOINED_LINES
                        || get_point2point_dis(end_p, figure[j].get_end_point()) < MAX_DIS_JOINED_LINES)
                    {
                        ++end_joined;
                        continue;
                    }
                }
                //正常情况下， 两个连接点应该只连着一个直线
                if (start_joined != 1 || end_joined != 1)
                    return false;
            }
            // All segments passed; unlike the overload with an out list, no vertex order is
            // produced.
            return true;
        }

        public static bool is_closed(List<Line> figure, out List<Point> points)
        {
            // Walks the figure as a chain from figure[0], recording each visited segment's start
            // oriented along the walk, then closes the list, checks the perimeter and corrects the
            // shape. Any exception, such as an index out of range for an unexpected figure, yields
            // false with an empty list.
            try
            {
                // points must be assigned before any return, so an empty list is created first; on
                // a false result callers still get a non-null list, possibly filled.
                points = new List<Point>();
                if (figure.Count > 8 || figure.Count < 3)
                    return false;
                int size = figure.Count;
                int record = 0;
                int j = 0;
                bool is_start = true;
                Point start_p = figure[0].get_start_point();
                Point end_p = figure[0].get_end_point();
                for (int i = 0; i < size; i++)
                {


                    // record holds the index of the segment being visited; j is overwritten below
                    // with the neighbour found at its far end.
                    record = j;
                    points.Add(start_p);

                    int start_joined = 0;
                    int end_joined = 0;
                    // The join tolerance is 40% of figure[i]'s length rather than a fixed
                    // distance: a 200-long segment allows 80, a 50-long one 20.
                    double near_dis = figure[i].get_length() * MAX_DIS_JOINED_LINES / MIN_LINE_LENGTH;
                    for (int k = 0; k < size; k++)
                    {
                        if (figure[record].get_id() == figure[k].get_id())
                            continue;
                        // 只要有一个点相连接就可以
                        if (get_point2point_dis(start_p, figure[k].get_start_point()) < near_dis
                            || get_point2point_dis(start_p, figure[k].get_end_point()) < near_dis)
                        {
                            // A neighbour at the start is only counted; the walk moves on through
                            // the neighbour found at the end, and is_start records whether that
                            // neighbour is entered at its start or at its end so its points can be
                            // swapped.
                            ++start_joined;
                        }
                        else if (get_point2point_dis(end_p, figure[k].get_start_point()) < near_dis)
                        {
                            ++end_joined;
                            j = k;
                            is_start = true;
                        }
                        else if (get_point2point_dis(end_p, figure[k].get_end_point()) < near_dis)
                        {
                            is_start = false;
                            ++end_joined;
                            j = k;
                        }

                    }
                    //正常情况下， 两个连接点应该只连着一个直线
                    if (start_joined != 1 || end_joined != 1)
                    {
                        Console.WriteLine("start_joined:" + start_joined + ",end_joined:" + end_joined + ",i:" + i);
                        return false;
                    }
                    // Orients the next segment so start_p is the point touching the current
                    // segment and end_p is its far end.
                    if (is_start)
                    {
                        start_p = figure[j].get_start_point();
                        end_p = figure[j].get_end_point();
                    }
                    else
                    {
                        start_p = figure[j].get_end_point();
                        end_p = figure[j].get_start_point();
                    }
                }
                //闭合 ， 点重合, 删去重复的点
                if (points.Last().X == figure[record].get_end_point().X
                    && points.Last().Y == figure[record].get_end_point().Y)
                {
                    // After the walk points holds one vertex per segment; the last visited
                    // segment's far end replaces the first vertex and is appended, giving size + 1
                    // entries with first equal to last, which figure_correction uses to count
                    // sides. If that segment's stored end equals the last recorded vertex it was
                    // walked backwards, so its stored start is the far end.
                    points[0] = new Point(figure[record].get_start_point().X, figure[record].get_start_point().Y);
                    points.Add(new Point(figure[record].get_start_point().X, figure[record].get_start_point().Y));
                }
                else
                {
                    points[0] = new Point(figure[record].get_end_point().X, figure[record].get_end_point().Y);
                    points.Add(new Point(figure[record].get_end_point().X, figure[record].get_end_point().Y));
                }
                double figure_paterior = get_figure_perimeter(figure);
                // The perimeter must lie between 50 and 1080 per side: a triangle needs 150 to
                // 3240, a quadrilateral 200 to 4320.
                if (figure_paterior < 50 * figure.Count || figure_paterior > 1080 * figure.Count)
                {
                    return false;
                }
                // figure_correction edits the list in place, so the caller receives the snapped
                // vertices.
                figure_correction(points);
                return true;
            }
            catch (Exception)
            {
                points = new List<Point>();
                return false;
            }
        }
        public static double get_figure_perimeter(List<Line> figure)
        {
            // Sum of the segment lengths; an empty figure gives 0.
            double res = 0;
            for (int i = 0, size = figure.Count; i < size; i++)
            {
                res += figure[i].get_length();
            }
            return res;
        }
        /// <summary>
        /// Expects a closed vertex list whose last point repeats the first, so size - 1 is the side
        /// count; only triangles and quadrilaterals are changed, and neither points[0] nor the
        /// closing point is ever moved, so the list stays closed. The Figure built from consecutive
        /// pairs decides which regular shape fits, and the first matching test in the order below
        /// wins.
        /// </summary>
        public static void figure_correction(List<Point> points)
        {
            int size = points.Count;
            List<Line> lines = new List<Line>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                Line l = new Line();
                l.set_start_point(points[i]);
                l.set_end_point(points[i + 1]);
                lines.Add(l);
            }
            Figure figure = new Figure(lines);
            switch (size - 1)
            {
                case 3:
                    // points[0] is turned about points[1] by 60 and by 300 degrees, giving the two
                    // possible apexes on either side of that side; the one nearer the drawn
                    // points[2] replaces it.
                    if (figure.is_equilateral_triangle())
                    {
                        Console.WriteLine("图形为等边三角形！");
                        Point p1 = new Point();
                        Point p2 = new Point();
                        double dist = get_point2point_dis(points[0], points[1]);
                        p1 = RecCommon.get_rotate_vector(points[0], points[1], 60);
                        p2 = RecCommon.get_rotate_vector(points[0], points[1], 300);

                        double dist_p1 = get_point2point_dis(points[2], p1);
                        double dist_p2 = get_point2point_dis(points[2], p2);
                        if (dist_p1 < dist_p2)
                        {
                            points[2] = p1;
                        }
                        else
                        {
                            points[2] = p2;
                        }
                    }
                    else if (figure.is_isosceles_triangle())
                    {
                        Console.WriteLine("图形为等腰三角形！");
                        // lines[0] is p0-p1, lines[1] is p1-p2 and lines[2] is p2 back to p0; the
                        // pair with the smallest length difference marks the apex they share, and
                        // on a tie the earlier pair wins because of the else-if order.
                        double[] diffs = new double[3] { 
                            Math.Abs(lines[0].get_length() - lines[1].get_length())
                            ,Math.Abs(lines[0].get_length() - lines[2].get_length()) 
                            ,Math.Abs(lines[1].get_length() - lines[2].get_length())
                        };
                        double min = diffs[0];
                        for (int i = 1; i < 3; i++)
                        {
                            if (diffs[i] < min)
                                min = diffs[i];
                        }
                        Point var = new Point();
                        // Apex at points[1]: points[0] is rotated about points[1] by the measured
                        // apex angle both ways, and the candidate nearer the drawn points[2]
                        // replaces it, so p1-p2 becomes exactly as long as p1-p0 while the angle
                        // is kept.
                        if (min == diffs[0])
                        {
                            var = points[1];
                            double angle = RecCommon.get_include_angle(points[0], points[1], points[2]);
                            Point p1 = get_rotate_vector(points[0], points[1], angle);
                            Point p2 = get_rotate_vector(points[0], points[1], 360 - angle);
                            if (get_point2point_dis(p1, points[2]) - get_point2point_dis(p2, points[2]) < 0)
                                points[2] = p1;
                            else
                                points[2] = p2;
                        }
                        else if (min == diffs[1])
                        {
                            // Apex at points[0]: points[1] is rotated about points[0], so the new
                            // points[2] lies at distance |p0p1| from p0.
                            var = points[0];
                            double angle = RecCommon.get_include_angle(points[1], points[0], points[2]);
                            Point p1 = get_rotate_vector(points[1], points[0], angle);
                            Point p2 = get_rotate_vector(points[1], points[0], 360 - angle);
                            if (get_point2point_dis(p1, points[2]) - get_point2point_dis(p2, points[2]) < 0)
                                points[2] = p1;
                            else
                                points[2] = p2;
                        }
                        else if (min == diffs[2])
                        {
                            // Apex at points[2]: here points[1] is moved instead, placed at
                            // distance |p2p0| from p2 at the measured angle.
                            var = points[2];
                            double angle = RecCommon.get_include_angle(points[0], points[2], points[1]);
                            Point p1 = get_rotate_vector(points[0], points[2], angle);
                            Point p2 = get_rotate_vector(points[0], points[2], 360 - angle);
                            if (get_point2point_dis(p1, points[1]) - get_point2point_dis(p2, points[1]) < 0)
                                points[1] = p1;
                            else
                                points[1] = p2;
                        }
                    }
                    break;
                case 4:
                    // A square uses the first side as both sides; a rectangle keeps p0-p1 and
                    // takes the drawn length of p1-p2 as the other side. get_translate_vector
                    // rebuilds points[2] and points[3] perpendicular to p0-p1.
                    if (Figure.is_square(lines))
                    {
                        //处理垂直
                        get_translate_vector(points, lines[0].get_length());
                    }
                    else if (Figure.is_rectangle(lines))
                    {
                        get_translate_vector(points, lines[1].get_length());
                    }
                    else if (figure.is_rhombus())
                    {
                        // points[2] becomes points[0] turned about points[1] by the angle at
                        // points[1], so |p1p2| equals |p0p1|; points[3] is then points[1] turned
                        // about points[2] by 180 minus or plus that angle, matching the side
                        // chosen, and rotation keeps the length, so all four sides equal the
                        // first.
                        Point p1 = new Point();
                        Point p2 = new Point();
                        double dist = get_point2point_dis(points[0], points[1]);
                        double angle = RecCommon.get_include_angle(points[0], points[1], points[2]);
                        p1 = RecCommon.get_rotate_vector(points[0], points[1], angle);
                        p2 = RecCommon.get_rotate_vector(points[0], points[1], 360 - angle);

                        double dist_p1 = get_point2point_dis(points[2], p1);
                        double dist_p2 = get_point2point_dis(points[2], p2);
                        if (dist_p1 < dist_p2)
                        {
                            points[2] = p1;
                            points[3] = get_rotate_vector(points[1], points[2], 180 - angle);
                        }
                        else
                        {
                            points[2] = p2;
                            points[3] = get_rotate_vector(points[1], points[2], 180 + angle);
                        }
                    }
                    else if (figure.is_parallelogram())
                    {
                        // The fourth vertex becomes p0 + p2 - p1. Example: p0 (0,0), p1 (10,0), p2
                        // (12,5) give p3 (2,5), so opposite sides are equal and parallel.
                        Point v1 = new Point(points[0].X - points[1].X, points[0].Y - points[1].Y);
                        Point v2 = new Point(points[2].X - points[1].X, points[2].Y - points[1].Y);
                        Point v3 = new Point(v1.X + v2.X, v1.Y + v2.Y);
                        points[3] = new Point(points[1].X + v3.X, points[1].Y + v3.Y);

                    }
                    else if (figure.is_isosceles_trapezoid())
                    {
                        Console.WriteLine("校正为等腰梯形！");
                        // p starts as the parallelogram completion p0 + p2 - p1 and is turned
                        // about a base vertex by 180 minus or plus twice the angle at points[1];
                        // the candidate nearer the drawn points[3] replaces it, and only points[3]
                        // moves.
                        Point v1 = new Point(points[0].X - points[1].X, points[0].Y - points[1].Y);
                        Point v2 = new Point(points[2].X - points[1].X, points[2].Y - points[1].Y);
                        Point v3 = new Point(v1.X + v2.X, v1.Y + v2.Y);
                        Point p = new Point(points[1].X + v3.X, points[1].Y + v3.Y);

                        double angle1 = get_include_angle(points[1], points[0], points[3]);
                        double angle2 = get_include_angle(points[0], points[1], points[2]);
                        double angle3 = get_include_angle(points[1], points[2], points[3]);
                        double trans_angle = 0;
                        Point trans_point=new Point();
                        // trans_point is the neighbour of points[1] whose angle lies on the same
                        // side of 90 degrees as the angle at points[1]; when both qualify,
                        // points[2] wins because it is tested last.
                        if (angle2 > MAX_ANGLE_INFLECTION)
                        {
                            trans_angle = 2 * angle2 - 180;
                            if (angle1 > MAX_ANGLE_INFLECTION)
                                trans_point = points[0];
                            if (angle3 > MAX_ANGLE_INFLECTION)
                                trans_point = points[2];
                        }
                        if (angle2 < MAX_ANGLE_INFLECTION)
                        {
                            trans_angle = 180 - 2 * angle2;
                            if (angle1 < MAX_ANGLE_INFLECTION)
                                trans_point = points[0];
                            if (angle3 < MAX_ANGLE_INFLECTION)
                                trans_point = points[2];
                        }

                        Point p1 = get_rotate_vector(p, trans_point, 180 - 2 * angle2);
                        Point p2 = get_rotate_vector(p, trans_point, 180 + 2 * angle2);

                        double dist_p1 = get_point2point_dis(points[3], p1);
                        double dist_p2 = get_point2point_dis(points[3], p2);
                        if (dist_p1 < dist_p2)
                        {
                            points[3] = p1;
                        }
                        else
                        {
                            points[3] = p2;
                        }
                    }
                    break;
            }

        }
        /// <summary>
        /// Keeps points[0] and points[1] and rebuilds points[2] and points[3] at distance width
        /// along the perpendicular to p0-p1, on whichever side lies nearer the drawn points[2], so
        /// the result is an exact rectangle. Lists with fewer than four points are left alone.
        /// </summary>
        public static void get_translate_vector(List<Point> points, double width)
        {
            if (points.Count < 4)
                return;
            Line line = new Line(points[0], points[1]);
            // Degrees to radians written as a division: 30 degrees gives 180/30 = 6 and pi/6. A
            // 0-degree direction gives 180/0 = infinity in double arithmetic and pi/infinity = 0,
            // so no exception occurs.
            double angle = Math.PI / (180 / get_angle(line));
            Line vertical = new Line();
            Point pv1 = new Point();
            Point pv2 = new Point();
            Point center_p = new Point();
            // (sin, -cos) and (-sin, cos) are the two unit normals of the direction. Example: for
            // 0 degrees, pv1 is p1 + (0, -width) and pv2 is p1 + (0, width).
            pv1.X = line.get_end_point().X + width * Math.Sin(angle);
            pv1.Y = line.get_end_point().Y - width * Math.Cos(angle);

            pv2.X = line.get_end_point().X - width * Math.Sin(angle);
            pv2.Y = line.get_end_point().Y + width * Math.Cos(angle);

            double dis1 = get_point2point_dis(pv1, points[2]);
            double dis2 = get_point2point_dis(pv2, points[2]);
            if (dis1 < dis2)
            {
                points[2] = pv1;
                // points[3] uses the same offset from points[0], so both new points sit on the
                // same side of p0-p1.
                center_p.X = line.get_start_point().X + width * Math.Sin(angle);
                center_p.Y = line.get_start_point().Y - width * Math.Cos(angle);
                points[3] = center_p;
            }
            else
            {
                points[2] = pv2;
                center_p.X = line.get_start_point().X - width * Math.Sin(angle);
                center_p.Y = line.get_start_point().Y + width * Math.Cos(angle);
                points[3] = center_p;
            }

        }
        /// <summary>
        /// Rotates p1 about p2 by angle degrees with the standard rotation matrix. Example: p1
        /// (10,0) about (0,0) by 90 gives about (0,10). Angle 0 leaves p1 unchanged, since
        /// pi/(180/0) evaluates to 0. With Y pointing down the turn appears clockwise on screen;
        /// pointRotate uses the opposite sign.
        /// </summary>
        public static Point get_rotate_vector(Point p1, Point p2, double angle)
        {
            Point p = new Point();
            double x;
            double y;
            double _angle = Math.PI / (180 / angle);
            x = (p1.X - p2.X);
            y = (p1.Y - p2.Y);
            p.X = (x * Math.Cos(_angle) - y * Math.Sin(_angle)) + p2.X;
            p.Y = (y * Math.Cos(_angle) + x * Math.Sin(_angle)) + p2.Y;
            return p;

        }

        // 直线i 与 直线j 为同一直线，判断依据，相交点判断，夹角判断，长度判断
        public static Boolean same_line(Line l1, Line l2)
        {
            // Two segments count as one only if some endpoint pair lies within 40% of l1's length;
            // then either their get_angle directions differ by at most MIN_ANGLE_SAME_LINE, or one
            // is under a fifth of the other's length. Directions are signed, so segments drawn in
            // opposite directions differ by about 180 and can pass only through the length test.
            if (have_intersect_point(l1, l2))
            {
                double angle1 = get_angle(l1);
                double angle2 = get_angle(l2);

                if (Math.Abs(angle1 - angle2) <= MIN_ANGLE_SAME_LINE)
                    return true;

                // 根据长度 ,计算长度比值
                if (l1.get_length() / l2.get_length() < 0.2
                    || l2.get_length() / l1.get_length() < 0.2)
                    return true;

            }
            return false;

        }

        // 判断点相交  对应的坐标相见　为Ｘ　为　Ｙ
        public static Boolean intersect_point(Point p1, Point p2)
        {
            // Fixed tolerance of MAX_DIS_JOINED_LINES, independent of segment length, unlike
            // have_intersect_point.
            if (get_point2point_dis(p1, p2) < MAX_DIS_JOINED_LINES)
            {
                return true;
            }
            return false;
        }
        //连接红点获得图形的点集
        public static List<Point> get_figure_points(List<Line> figure)
        {
            // Expects at least two segments already in chain order, each touching the next within
            // MAX_DIS_JOINED_LINES. The first pair fixes the direction: their shared end goes in
            // the middle, so the list starts with figure[0]'s far end. Returns null as soon as a
            // neighbour pair does not touch.
            List<Point> points = new List<Point>();
            int count = figure.Count;
            if (intersect_point(figure[0].get_start_point(), figure[1].get_start_point()))
            {
                points.Add(figure[0].get_end_point());
                points.Add(figure[0].get_start_point());
                points.Add(figure[1].get_end_point());
            }
            else if (intersect_point(figure[0].get_start_point(), figure[1].get_end_point()))
            {
                points.Add(figure[0].get_end_point());
                points.Add(figure[0].get_start_point());
                points.Add(figure[1].get_start_point());
            }
            else if (intersect_point(figure[0].get_end_point(), figure[1].get_start_point()))
            {
                points.Add(figure[0].get_start_point());
                points.Add(figure[0].get_end_point());
                points.Add(figure[1].get_end_point());
            }
            else if (intersect_point(figure[0].get_end_point(), figure[1].get_end_point()))
            {
                points.Add(figure[0].get_start_point());
                points.Add(figure[0].get_end_point());
                points.Add(figure[1].get_start_point());
            }
            else
                return null;
            // Each middle segment contributes the endpoint that does not touch the last recorded
            // point.
            for (int i = 2; i < count - 1; i++)
            {
                if (intersect_point(points.Last(), figure[i].get_start_point()))
                {
                    points.Add(figure[i].get_end_point());
                }
                else if (intersect_point(points.Last(), figure[i].get_end_point()))
                {
                    points.Add(figure[i].get_start_point());
                }
                else
                    return null;
            }
            // The last segment's far end overwrites points[0] and is appended, so the closed list
            // has count + 1 points with first equal to last, the same form is_closed produces.
            if (intersect_point(points.Last(), figure[count - 1].get_start_point()))
            {
                Point p = figure[count - 1].get_end_point();
                points[0] = (new Point(p.X, p.Y));
                points.Add(p);
            }
            else if (intersect_point(points.Last(), figure[count - 1].get_end_point()))
            {
                Point p = figure[count - 1].get_start_point();
                points[0] = (new Point(p.X, p.Y));
                points.Add(p);
            }
            else
                return null;

            return points;
        }
        /// <summary>
        /// Builds one segment between each pair of consecutive points: n points give n - 1
        /// segments, and fewer than two give an empty list.
        /// </summary>
        public List<Line> get_figure(List<Point> points)
        {
            List<Line> lines = new List<Line>();
            for (int i = 1, size = points.Count; i < size; i++)
            {
                Line line = new Line(points[i - 1], points[i]);
                lines.Add(line);
            }
            return lines;
        }
        //false 通过交点识别判断
        public static Boolean have_intersect_point(Line l1, Line l2)
        {
            // The tolerance comes from l1 alone, so swapping the arguments can change the answer.
            // Example: an l1 of length 100 allows endpoints up to 40 apart; a 20-long l1 only 8.
            double dis = 0.4 * l1.get_length();
            if (dis >= get_point2point_dis(l1.get_start_point(), l2.get_start_point()))
            {
                return true;
            }
            else if (dis >= get_point2point_dis(l1.get_start_point(), l2.get_end_point()))
            {
                return true;
            }
            else if (dis >= get_point2point_dis(l1.get_end_point(), l2.get_start_point()))
            {
                return true;
            }
            else if (dis >= get_point2point_dis(l1.get_end_point(), l2.get_end_point()))
            {
                return true;
            }

            return false;
        }
        public static bool is_list_contains_line(List<Line> list, Line l)
        {
            // Membership is by get_id, so two different Line objects with equal ids count as the
            // same line.
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                if (list[i].get_id() == l.get_id())
                    return true;
            }
            return false;
        }
        // 判断是否为拐点，通过两直线的夹角，以及
        // status:0 表示为拐点
        // status:1 表示为直线
        // status:2 回退为未判断状态
        public static int is_inflection(BaseLine l, Point p)
        {
            // Turning angle at the segment's end: straight continuation gives 0 (status 1), a
            // 60-degree interior angle gives a turn of 120 (status 0), and a right angle gives
            // exactly 90, which is not above MAX_ANGLE_INFLECTION and so returns 2. A zero-length
            // segment makes get_include_angle return 0, a turn of 180, which counts as a corner.
            double angle = 180 - RecCommon.get_include_angle(l.get_start_point(), l.get_end_point(), p);
            if (angle < MIN_ANGLE_INFLECTION)
            {
                return 1;
            }
            else if (angle > MAX_ANGLE_INFLECTION)
            {
                return 0;
            }
            else
            {
                //比较特殊的情况
                return 2;
            }
        }
        //这个判断，判断两个点是否为新的拐点
        public static Boolean is_inflection(BaseLine l, Point p1, Point p2)
        {
            // Re-judges an undecided turn with the next point: only when p2 turns back below
            // MIN_ANGLE_INFLECTION and its turn is more than MAX_ANGLE_REJUDGE_INFLECTION smaller
            // than p1's is p1 treated as a wobble. Example: turns of 60 then 30 give false; 45
            // then 38 differ by 7 and give true.
            double angle1 = 180 - get_include_angle(l.get_start_point(), l.get_end_point(), p1);
            double angle2 = 180 - get_include_angle(l.get_start_point(), l.get_end_point(), p2);
            if (angle2 < MIN_ANGLE_INFLECTION && (angle1 - angle2) > MAX_ANGLE_REJUDGE_INFLECTION)
            {
                return false;
            }
            //认为是同一拐点
            else
            {
                return true;
            }

        }
        // 计算两直线夹角 p2--->p1  p2 --> p3
        public static double get_include_angle(Point p1, Point p2, Point p3)
        {
            // Angle at p2 between the arms to p1 and p3, from the dot product divided by both arm
            // lengths, in degrees from 0 to 180. A zero-length arm returns 0 instead of dividing
            // by zero. Example: p1 (10,0), p2 (0,0), p3 (0,10) give 90.
            if (get_point2point_dis(p1, p2) <= 0 || get_point2point_dis(p2, p3) <= 0)
            {
                return 0;
            }
            double _cos = ((p1.X - p2.X) * (p3.X - p2.X) + (p1.Y - p2.Y) * (p3.Y - p2.Y))
                / (get_point2point_dis(p1, p2) * get_point2point_dis(p2, p3));
            double angle = Math.Acos(_cos) / Math.PI * 180;
            return angle;
        }

        /// <summary>
        /// Direction from start to end in degrees from the positive X axis, signed by the Y
        /// difference: (0,0)-&gt;(0,10) gives 90 and (0,0)-&gt;(10,-10) gives -45, so results lie
        /// between -180 and 180. A zero-length segment divides 0 by 0 and yields NaN.
        /// </summary>
        public static double get_angle(Line l)
        {
            Point p1 = l.get_start_point();
            Point p2 = l.get_end_point();
            double angle = 0.0;
            double x_axis = p2.X - p1.X;
            double y_axis = p2.Y - p1.Y;
            double hypotenuse = Math.Sqrt(Math.Pow(x_axis, 2) + Math.Pow(y_axis, 2));
            double _cos = x_axis / hypotenuse;
            double _acos = Math.Acos(_cos);
            // acos times 180/pi written as a division; an acos of 0 gives 180/infinity = 0.
            angle = 180 / (Math.PI / _acos);
            if (y_axis < 0)
            {
                angle = -angle;
            }
            else if (y_axis == 0 && x_axis < 0)
            {
                angle = 180;
            }
            return angle;
        }
        // 计算两直线的夹角
        public static double get_include_angle(Point p1, Point p2, Point p3, Point p4)
        {
            // Sum of the angles at p2 and p3 minus 180; it is 0 when p2->p1 and p3->p4 are
            // parallel on the same side of p2-p3, as with p1 (0,10), p2 (0,0), p3 (10,0), p4
            // (10,10), where 90 + 90 - 180 = 0.
            double a = get_include_angle(p1, p2, p3);
            double b = get_include_angle(p2, p3, p4);
            return a + b - 180;
        }
        //计算两条直线的夹角，统一将直线方向，正方向计算
        // m1 ---> m2
        // n1 ---> n2
        // Note !! mm and nn denotes the direction of the line
        public static double get_include_angle(BaseLine l1, BaseLine l2)
        {
            // Finds which of the four endpoint pairs is closest; ties keep the earlier pair
            // because only a strictly smaller distance replaces it. Each switch case passes that
            // closest pair as the two middle points of the four-point overload, so the angle is
            // measured across the shared corner whichever way each segment was drawn.
            double m1n1 = get_point2point_dis(l1.get_start_point(), l2.get_start_point());
            double m1n2 = get_point2point_dis(l1.get_start_point(), l2.get_end_point());
            double m2n1 = get_point2point_dis(l1.get_end_point(), l2.get_start_point());
            double m2n2 = get_point2point_dis(l1.get_end_point(), l2.get_end_point());

            double _m1n1 = m1n1;
            int status = 0;
            // l1 l2 ｍｍ　正方向 nn 正方向
            if (_m1n1 > m1n2)
            {
                _m1n1 = m1n2;
                status = 1;
            }
            // l1 l2 mm 逆方向 nn 正方向
            if (_m1n1 > m2n1)
            {
                _m1n1 = m2n1;
                status = 2;
            }
            // l1 l2 mm 正方向  nn 逆方向
            if (_m1n1 > m2n2)
            {
                _m1n1 = m2n2;
                status = 3;
            }
            double m1m2n1n2 = 0;
            switch (status)
            {
                case 0: m1m2n1n2 = get_include_angle(l1.get_end_point(), l1.get_start_point(), l2.get_start_point(), l2.get_end_point());
                    break;
                case 1: m1m2n1n2 = get_include_angle(l1.get_end_point(), l1.get_start_point(), l2.get_end_point(), l2.get_start_point());
                    break;
                case 2: m1m2n1n2 = get_include_angle(l1.get_start_point(), l1.get_end_point(), l2.get_start_point(), l2.get_end_point());
                    break;
                case 3: m1m2n1n2 = get_include_angle(l1.get_start_point(), l1.get_end_point(), l2.get_end_point(), l2.get_start_point());
                    break;
            }
            return m1m2n1n2;
        }
        //计算两点之间的距离
        public static double get_point2point_dis(Point p1, Point p2)
        {
            // Euclidean distance between the two points.
            double p1_p2_x = p1.X - p2.X;
            double p1_p2_y = p1.Y - p2.Y;
            return Math.Sqrt(p1_p2_x * p1_p2_x + p1_p2_y * p1_p2_y);
        }
        public static void get_line_from_points(List<Point> points)
        {
        }

        // 判断为圆
        public static bool judge_circle(
            List<Point> points, out Point center,
            out double xr, out double yr)
        {
            // Outs are set first, so every early false leaves center at the default point and both
            // radii 0. The circle comes from the points at 1/6, 1/2 and 5/6 of the stroke (indices
            // 10, 30 and 50 for 60 points) and is accepted when every sampled point lies within
            // 20% of the radius.
            center = new Point();
            xr = 0;
            yr = 0;
            if (false == isCloseFigure(points))
            {
                return false;
            }
            int count = points.Count;
            // Integer arithmetic: half the point count, rounded down, is the number of samples
            // checked below.
            int trans_dis = count * 50 / 100;
            if (count < trans_dis)
                return false;
            Point p1 = points[count / 6];
            Point p2 = points[count / 2];
            Point p3 = points[count * 5 / 6];
            //判断点的合理 性，当只有不到五分之一的集合时返回
            //1/4 是来自于前面计算的点的值
            if (Math.Abs(p1.X - p2.X) < MIN_LINE_LENGTH && Math.Abs(p1.Y - p2.Y) < MIN_LINE_LENGTH
                || Math.Abs(p1.X - p3.X) < MIN_LINE_LENGTH && Math.Abs(p1.Y - p3.Y) < MIN_LINE_LENGTH
                || Math.Abs(p2.X - p3.X) < MIN_LINE_LENGTH && Math.Abs(p2.Y - p3.Y) < MIN_LINE_LENGTH)
            {
                return false;
            }
            // 圆心的x,y,r
            center = get_circle_center_point(p1, p2, p3);
            xr = getCircleRadius(p1, p2, p3);
            // The radius must lie between 50 and 1000; a circle has equal radii, so yr copies xr.
            if (xr > 1000 || xr < 50)
                return false;
            yr = xr;

            // 边长近似相等
            for (int i = 0; i < trans_dis; ++i)
            {
                // Sample i reads index count * i / trans_dis, about every second point. Example:
                // radius 100 accepts distances from the center between 80 and 120, since the
                // deviation divided by the radius must not exceed 0.2.
                Point temp = points[count * i / trans_dis];
                //圆的不过中心点距离的容错
                double dist = Math.Abs(get_point2point_dis(center, temp) - xr);
                if (dist / xr > MAX_POINT_TO_CENTER_DIS / 100)
                {
                    return false;
                }
            }
            return true;
        }
        //　判断为椭圆
        public static bool judge_ellipse(
            List<Point> points, out Point center,
            out double xr, out double yr)
        {
            // Needs a closed stroke of at least 20 points; the bounding box gives the center and
            // semi-axes, equal semi-axes are rejected, and the shorter semi-axis must lie between
            // 50 and 1000.
            int ELLIPSE_POINT_NUM = 20;
            center = new Point();
            xr = 0;
            yr = 0;
            if (false == isCloseFigure(points))
            {
                return false;
            }
            int count = points.Count;
            if (count < ELLIPSE_POINT_NUM)
                return false;
            double min_x = points[0].X;
            double max_x = points[0].X;
            double min_y = points[0].Y;
            double max_y = points[0].Y;
            for (int i = 0; i < count; i++)
            {
                if (points[i].X < min_x)
                    min_x = points[i].X;
                if (points[i].X > max_x)
                    max_x = points[i].X;
                if (points[i].Y < min_y)
                    min_y = points[i].Y;
                if (points[i].Y > max_y)
                    max_y = points[i].Y;
            }
            center.X = (min_x + max_x) / 2;
            center.Y = (min_y + max_y) / 2;
            xr = center.X - min_x;
            yr = center.Y - min_y;
            if (xr == yr)
                return false;
            double r = xr > yr ? yr : xr;

            if (r > 1000 || r < 50)
                return false;

            Point p1 = new Point(), p2 = new Point();
            double a = 0, b = 0;

            // Foci lie on the longer axis at sqrt(major^2 - minor^2) from the center; a holds the
            // full major axis, the expected sum of distances to both foci, and b the minor
            // semi-axis. Example: xr 200, yr 120 put the foci 160 either side of the center with a
            // = 400.
            if (xr > yr)
            {
                p1.X = center.X - Math.Sqrt(xr * xr - yr * yr);
                p1.Y = center.Y;
                p2.X = center.X + Math.Sqrt(xr * xr - yr * yr);
                p2.Y = center.Y;
                a = 2 * xr;
                b = yr;
            }
            if (yr > xr)
            {
                p1.X = center.X;
                p1.Y = center.Y - Math.Sqrt(yr * yr - xr * xr);
                p2.X = center.X;
                p2.Y = center.Y + Math.Sqrt(yr * yr - xr * xr);
                a = 2 * yr;
                b = xr;
            }
            // Twenty evenly spaced samples: each must have a focal-distance sum within 10% of a
            // (40 in the example) and must not lie inside the minor radius by more than 10% of b.
            for (int i = 0; i < ELLIPSE_POINT_NUM; i++)
            {
                Point temp = points[count * i / ELLIPSE_POINT_NUM];
                double dist = Math.Abs(get_point2point_dis(p1, temp) + get_point2point_dis(p2, temp) - a);
                if (dist / a > MAX_POINT_TO_CENTER_DIS_ELLIPSE / 100)
                {
                    return false;
                }
                double dist2 = get_point2point_dis(center, temp);
                if (dist2 < b && (b - dist2) / b > MAX_POINT_TO_CENTER_DIS_ELLIPSE / 100)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 根据圆上三点获得圆心坐标
        /// </summary>
        /// <param name="px1">点一坐标</param>
        /// <param name="px2">点二坐标</param>
        /// <param name="px3">点三坐标</param>
        /// <returns>圆心坐标</returns>
        private static Point get_circle_center_point(Point px1, Point px2, Point px3)
        {
            //给了三个点. 带入圆的方程 . 转化为二元一次方程组. 直接求解. 
            //         圆的方程  (x-a)平方+(y-b)平方=r平方
            //         圆心为 (a, b)
            //         半径为 r
            Point p = new Point();
            double x1 = px1.X;
            double y1 = px1.Y;
            double x2 = px2.X;
            double y2 = px2.Y;
            double x3 = px3.X;
            double y3 = px3.Y;
            double x, y, m, n, k, k1, k2, k3;
            //x*x -y*y -2*x*a -2*b*y +2*a*a+2*b*b -r*r =0 
            k1 = 2 * (x2 - x1);
            k2 = 2 * (y2 - y1);
            k3 = x2 * x2 - x1 * x1 + y2 * y2 - y1 * y1;

            m = 2 * (x3 - x2);
            n = 2 * (y3 - y2);
            k = x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2;

            // Cramer's rule on k1*x + k2*y = k3 and m*x + n*y = k. Example: (0,0), (2,0), (0,2)
            // give center (1,1). Collinear points make the determinant 0, so the division yields
            // infinity or NaN rather than an exception.
            x = (k3 * n - k * k2) / (k1 * n - m * k2);
            y = (m * k3 - k * k1) / (m * k2 - n * k1);

            p.X = x;
            p.Y = y;
            return p;
        }

        /// <summary>
        /// 根据圆上三点获得圆的半径
        /// </summary>
        /// <param name="px1"></param>
        /// <param name="px2"></param>
        /// <param name="px3"></param>
        /// <returns></returns>
        private static double getCircleRadius(Point px1, Point px2, Point px3)
        {
            // Repeats the center computation of get_circle_center_point and returns the distance
            // from that center to px1; (0,0), (2,0), (0,2) give about 1.414.
            double r;
            double x1 = px1.X;
            double y1 = px1.Y;
            double x2 = px2.X;
            double y2 = px2.Y;
            double x3 = px3.X;
            double y3 = px3.Y;
            double x, y, m, n, k, k1, k2, k3;
            //x*x -y*y -2*x*a -2*b*y +2*a*a+2*b*b -r*r =0 
            k1 = 2 * (x2 - x1);
            k2 = 2 * (y2 - y1);
            k3 = x2 * x2 - x1 * x1 + y2 * y2 - y1 * y1;

            m = 2 * (x3 - x2);
            n = 2 * (y3 - y2);
            k = x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2;

            x = (k3 * n - k * k2) / (k1 * n - m * k2);
            y = (m * k3 - k * k1) / (m * k2 - n * k1);

            r = Math.Sqrt((x - x1) * (x - x1) + (y - y1) * (y - y1));
            return r;
        }

        // 对传入的点集合，判断最近的距离，如果小于这个最近距离，说明在重合
        // points.size 不能够小于　２０．　生成时　９５，　８０　．．．
        public static double get_point_shortest_distance(List<Point> points, Point point)
        {
            // Only the first 20 points are searched; lists shorter than 20 return -1, so a
            // negative result means no answer rather than a distance.
            double dist = get_point2point_dis(points[0], point);
            int size = points.Count;
            if (size < 20)
                return -1;
            for (int i = 1; i < 20; ++i)
            {
                double d = get_point2point_dis(points[i], point);
                if (d < dist)
                    dist = d;
            }
            return dist;

        }


        /// <summary>
        /// 判断起止点是否接近
        /// </summary>
        /// <param name="points">图形点集合</param>
        /// <returns></returns>
        private static Boolean isCloseFigure(List<Point> points)
        {
            // The stroke counts as closed when its last point comes within MAX_DIS_JOINED_LINES of
            // one of the first 20% of points and its first point comes within that distance of one
            // of the last 20%. Example: 100 points check indices 0 to 19 against the last point
            // and 99 down to 80 against the first. Fewer than 20 points are rejected.
            Point firstPoint = points[0];
            Point lastPoint = points.Last();
            if (points.Count <= 10)
                return false;
            int size = points.Count;
            int _2size = points.Count * 20 / 100;
            if (size < 20)
                return false;
            double dis = get_point2point_dis(points[0], lastPoint);
            for (int i = 1; i < _2size; i++)
            {
                double _dis = get_point2point_dis(points[i], lastPoint);
                if (_dis < dis)
                    dis = _dis;
            }
            if (dis > MAX_DIS_JOINED_LINES)
                return false;

            dis = get_point2point_dis(points[size - 1], firstPoint);
            for (int i = 1; i < _2size; i++)
            {
                double _dis = get_point2point_dis(points[size - 1 - i], firstPoint);
                if (_dis < dis)
                    dis = _dis;
            }
            if (dis > MAX_DIS_JOINED_LINES)
                return false;

            return true;
        }

        // 判断是否为直线　最小二乘法
        //　weichat === 基础平面几何图形的识别
        public static bool getLine(
            List<Point> points,
            out double k, out double b,
            out int type)
        {
            // Least-squares fit of y on x; rejects fewer than two points or a start-to-end
            // distance below MIN_LINE_LENGTH, then requires every point within MAX_POINT_LINE_DIS
            // of the fitted line. type tells which form k and b describe: 1 horizontal y = b, 2
            // vertical x = b, 3 y = k*x + b.
            k = 0;
            b = 0;
            type = 0;
            double length;
            if (points.Count < 2)
                return false;
            length = get_point2point_dis(points[0], points.Last());
            if (length < MIN_LINE_LENGTH)
                return false;
            double xSum = 0, ySum = 0;
            double x, y, covXY, varX;
            double count = 0;
            count = points.Count;
            foreach (Point p in points)
            {
                xSum += p.X;
                ySum += p.Y;
            }
            xSum /= count;
            ySum /= count;
            covXY = 0;
            varX = 0;
            foreach (Point p in points)
            {
                covXY += (p.X - xSum) * (p.Y - ySum);
                varX += (p.X - xSum) * (p.X - xSum);
            }
            // Zero X variance means all points share one X, so the line is vertical and b holds
            // that X; zero covariance means slope 0, a horizontal line at the mean Y. Example:
            // (0,0), (50,25), (100,50) give means (50,25), covariance 2500 and variance 5000, so k
            // = 0.5 and b = 0.
            if (varX == 0)
            {
                b = xSum;
                type = 2;
            }
            else if (covXY == 0)
            {
                b = ySum;
                type = 1;
            }
            else
            {
                type = 3;
                k = covXY / varX;
                b = ySum - k * xSum;
            }
            foreach (Point p in points)
            {
                length = getPointToLineDis(p, k, b, type);
                if (length > MAX_POINT_LINE_DIS)
                {
                    return false;
                }
            }
            return true;
        }
        private static double getPointToLineDis(Point p, double k, double b, int type)
        {
            // Perpendicular distance for the given type; for type 3 it is |k*x - y + b| / sqrt(k^2
            // + 1), so point (0,10) to y = x gives 10/1.414, about 7.07.
            if (type == 1)
            {
                return Math.Abs(p.Y - b);
            }
            if (type == 2)
            {
                return Math.Abs(p.X - b);
            }
            double a = 0, c = 0;
            a = Math.Abs(k * p.X - p.Y + b);
            c = Math.Sqrt(k * k + 1);
            return a / c;
        }
        //　判断为箭头
        public static bool getArrow(List<Point> points,
            out int index, out Point p1, out Point p2)
        {
            // Walks the stroke like get_lines but with a fixed minimum segment length of
            // MIN_LINE_LENGTH, and succeeds only with exactly one corner whose segment before it
            // is at least that long and whose interior angle is at most 75 degrees. index receives
            // that corner's point index and p1, p2 the two head points from getArrowPoint.
            p1 = new Point();
            p2 = new Point();
            index = 0;
            int count = points.Count;
            if (count <= 3)
                return false;
            //直线
            Line line = new Line();
            line.set_start_point(points[0]);
            int record = 0;
            bool flag_receive_end_point = false;

            for (int i = 2; i < count; i++)
            {
                if (flag_receive_end_point)
                {
                    //是拐点
                    if (is_inflection(line, points[i - 1], points[i]))
                    {
                        //直线识别的最小长度
                        if (line.get_length() >= MIN_LINE_LENGTH)
                        {
                            // Interior angle at the segment end between its start and the next
                            // point; 75 or less counts as the arrow's turn, anything wider rejects
                            // the stroke.
                            double angle = get_include_angle(line.get_start_point(), line.get_end_point(), points[i - 1]);
                            if (angle <= 75)
                            {
                                index = i - 2;
                                ++record;
                                if (record > 1)
                                {
                                    GlobalConst.SAGER_REC_LOG("不止一个拐点，不是箭头",
                                    GlobalConst.DebugLevelType.info);
                                    return false;
                                }
                            }
                            else
                            {
                                GlobalConst.SAGER_REC_LOG("拐点角度太大，不是箭头",
                                    GlobalConst.DebugLevelType.info);
                                return false;
                            }
                            line = new Line();
                            // The next segment starts at the corner point, as in get_lines; no
                            // segments are stored here, only the corner count.
                            line.set_start_point(points[i - 2]);
                        }
                        else
                        {
                            // 小于直线范围内拐角
                            GlobalConst.SAGER_REC_LOG("小于直线最小长度范围内就有拐点，不为箭头",
                                    GlobalConst.DebugLevelType.info);
                            return false;
                        }
                    }
                    flag_receive_end_point = false;
                    continue;
                }
                //记录直线
                line.set_end_point(points[i - 1]);
                //判断是否为拐点
                int status_ = is_inflection(line, points[i]);
                //接收为拐点
                if (0 == status_)
                {
                    //直线识别的最小长度
                    if (line.get_length() >= MIN_LINE_LENGTH)
                    {
                        double angle = get_include_angle(line.get_start_point(), line.get_end_point(), points[i]);
                        if (angle <= 75)
                        {
                            index = i - 1;
                            ++record;
                            if (record > 1)
                            {
                                GlobalConst.SAGER_REC_LOG("不止一个拐点，不是箭头",
                                GlobalConst.DebugLevelType.info);
                                return false;
                            }
                        }
                        else
                        {
                            GlobalConst.SAGER_REC_LOG("拐点角度太大，不是箭头",
                                    GlobalConst.DebugLevelType.info);
                            return false;
                        }
                        line = new Line();
                        line.set_start_point(points[i - 1]);
                    }
                    else
                    {
                        // 小于直线范围内拐角
                        GlobalConst.SAGER_REC_LOG("小于直线最小长度范围内就有拐点，不为箭头",
                                    GlobalConst.DebugLevelType.info);
                        return false;
                    }
                }
                //２点之间直线也不满足，则判定为直线的
                else if (2 == status_)
                {
                    flag_receive_end_point = true;
                }
            }
            // The part after the corner, from points[index] to the last point, must not be longer
            // than MAX_ARROW_LENGTH; with no corner index stays 0 and this measures the whole
            // stroke.
            double length = get_point2point_dis(points[index], points.Last());
            if (length > MAX_ARROW_LENGTH)
            {
                GlobalConst.SAGER_REC_LOG("箭头长度太长，不识别为箭头",
                       GlobalConst.DebugLevelType.info);
                return false;
            }
            else
            {
                // The head points are computed before the final check, so p1 and p2 are filled
                // even when false is returned below.
                getArrowPoint(points[0], points[index], out   p1, out   p2);

                //最后判断
                if (record == 1 && index != 0)
                {
                    return true;
                }
                else
                {
                    GlobalConst.SAGER_REC_LOG("不符合条件，不是箭头",
                                    GlobalConst.DebugLevelType.info);
                    return false;
                }
            }

        }
        /// <summary>
        /// 箭头端点坐标计算
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        private static void getArrowPoint(Point start, Point end, out   Point p1, out   Point p2)
        {
            // Places two head points around end on the side toward start: a is the angle at end
            // between start and a point to its right, from 0 to 180. A horizontal shaft (0) or
            // vertical shaft (90) gets fixed offsets of 30 along the shaft toward start and 30 to
            // either side; other angles rotate a template.
            double a = 0;
            double b = 30;
            //坐标点转换成浮点类型进行计算
            // 重置箭头角度
            a = getAngle(start, end, new Point(end.X + 50, end.Y));
            if (a == 0)
            {
                if (end.X > start.X)
                {
                    p1 = new Point(end.X - 30, end.Y - 30);
                    p2 = new Point(end.X - 30, end.Y + 30);
                }
                else
                {
                    p1 = new Point(end.X + 30, end.Y - 30);
                    p2 = new Point(end.X + 30, end.Y + 30);
                }
            }
            else if (a == MAX_ANGLE_INFLECTION)
            {
                if (end.Y > start.Y)
                {
                    p1 = new Point(end.X - 30, end.Y - 30);
                    p2 = new Point(end.X + 30, end.Y - 30);
                }
                else
                {
                    p1 = new Point(end.X - 30, end.Y + 30);
                    p2 = new Point(end.X + 30, end.Y + 30);
                }
            }
            else
            {
                // Template wings at (+30, +30) and (+30, -30) from end, the shape used when a is
                // 0; they are turned about end by a degrees, after a half turn with a replaced by
                // 180 - a when start has the larger Y.
                p1 = new Point(end.X + b, end.Y + b);
                p2 = new Point(end.X + b, end.Y - b);
                if (start.Y > end.Y)
                {
                    a = 180 - a;
                    p1 = pointRotate(end, p1, 180);
                    p2 = pointRotate(end, p2, 180);
                   
                }

                p1 = pointRotate(end, p1, a);
                p2 = pointRotate(end, p2, a);
            }

        }

        /// <summary>
        /// 坐标点绕某指定点旋转
        /// </summary>
        /// <param name="center"></param>
        /// <param name="p1"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private static Point pointRotate(Point center, Point p1, double angle)
        {
            // Rotates p1 about center by angle degrees with the opposite sign to
            // get_rotate_vector: an offset of (30,0) turned by 90 becomes (0,-30). Coordinates are
            // cast to int, dropping the fraction toward zero, so 12.7 becomes 12 and -12.7 becomes
            // -12.
            Point p = new Point();
            double x;
            double y;
            double _angle = angle * Math.PI / 180;

            x = (p1.X - center.X) * Math.Cos(_angle) + (p1.Y - center.Y) * Math.Sin(_angle) + center.X;
            y = -(p1.X - center.X) * Math.Sin(_angle) + (p1.Y - center.Y) * Math.Cos(_angle) + center.Y;
            p.X = (int)x;
            p.Y = (int)y;

            return p;
        }
        /// <summary>
        /// 箭头点坐标角度计算
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <returns></returns>
        private static double getAngle(Point A, Point B, Point C)
        {
            // Angle at B from the law of cosines, in degrees; cosines at or beyond 1 or -1 from
            // rounding are clamped to 0 and 180 before Math.Acos. Example: A (0,0), B (10,0), C
            // (60,0) give sides 10, 50 and 60 and a cosine of -1, so 180.
            double dbDistAB = Math.Sqrt(Math.Pow((B.X - A.X), 2) + Math.Pow((B.Y - A.Y), 2));
            double dbDistBC = Math.Sqrt(Math.Pow((C.X - B.X), 2) + Math.Pow((C.Y - B.Y), 2));
            double dbDistAC = Math.Sqrt(Math.Pow((C.X - A.X), 2) + Math.Pow((C.Y - A.Y), 2));
            double dbCosValue = (Math.Pow(dbDistAB, 2) + Math.Pow(dbDistBC, 2) - Math.Pow(dbDistAC, 2)) / (2 * dbDistAB * dbDistBC);
            if (dbCosValue >= 1)
                return 0;
            if (dbCosValue <= -1)
                return 180;
            return Math.Acos(dbCosValue) / Math.PI * 180;
        }

    }
}
