/*
 * Holds a line segment as a start point, an end point, a cached length and a slope value; the
 * length is recomputed from the endpoints each time it is read, so moving an endpoint never yields
 * a stale length.
 */
using System.Collections.Generic;
using System.Windows;

namespace RecFigureLib
{
    public class BaseLine
    {
        protected double m_slope;
        protected double m_length;
        protected Point m_start_point = new Point();
        protected Point m_end_point = new Point();

        public BaseLine() { }

        public BaseLine(Point start,Point end)
        {
            m_start_point = start;
            m_end_point = end;
            m_length = RecCommon.get_point2point_dis(start, end);
        }

        public BaseLine(List<Point> points)
        {
        }

        /// <summary>
        /// Point is a struct, so the endpoints are copied by value and later changes to l do not
        /// affect this line.
        /// </summary>
        public BaseLine(BaseLine l)
        {
            m_start_point = l.m_start_point;
            m_end_point = l.m_end_point;
            m_length = l.m_length;
            m_slope = l.m_slope;
        }

        public double get_slope()
        {
            return m_slope;
        }

        public double get_length()
        {
            refresh_length();
            return m_length;
        }

        private void refresh_length()
        {
            m_length = RecCommon.get_point2point_dis(m_start_point, m_end_point);
        }

        public Point get_start_point()
        {
            return m_start_point;
        }

        /// <summary>
        /// Overwrites the endpoint in place; m_length is not updated here but is refreshed on the
        /// next get_length call.
        /// </summary>
        public void set_start_point(Point p)
        {
            m_start_point.X = p.X;
            m_start_point.Y = p.Y;
        }

        public Point get_end_point()
        {
            return m_end_point;
        }

        public void set_end_point(Point p)
        {
            m_end_point.X = p.X;
            m_end_point.Y = p.Y;
        }

        /// <summary>
        /// Copies through l's getters, so l's length is recomputed before it is stored.
        /// </summary>
        public void set_line(BaseLine l)
        {
            m_start_point = l.get_start_point();
            m_end_point = l.get_end_point();
            m_length = l.get_length();
            m_slope = l.get_slope();
        }
    }
}
