/*
 * Extends BaseLine with an id from RecCommon.get_id, a stroke id and a list of lines found to
 * touch this one. is_joined decides contact by endpoint distance and records the link on both
 * lines, and find_joined_line runs it against every other line in a list, so links accumulate
 * across calls.
 */
using System.Collections.Generic;
using System.Windows;

namespace RecFigureLib
{
    public enum LINE_TYPE
    {
        HOR_LEFT,
         HOR_RIGHT,
        VER_TOP,
        VER_BOTTOM,
        OTHER
    }
    public class Line : BaseLine
    {
        private int m_id;
        private string m_stroke_id;

        public string StrokeId
        {
            get { return m_stroke_id; }
            set { m_stroke_id = value; }
        }

        /// <summary>
        /// Holds the other Line objects themselves, not copies.
        /// </summary>
        private List<Line> m_joined_lines_list = new List<Line>();
        public Line()
        {      
            m_id = RecCommon.get_id();
            m_stroke_id = string.Empty;
        }

        public Line(Point start, Point end)
            : base(start, end)
        {      
            m_id = RecCommon.get_id();
            m_stroke_id = string.Empty;
        }

        public Line(List<Point> points):base(points)
        {      
            m_id = RecCommon.get_id();
            m_stroke_id = string.Empty;
        }

        /// <summary>
        /// The copy gets a fresh id and its own new list holding the same joined lines.
        /// </summary>
        public Line(Line l):base(l)
        {
            m_id = RecCommon.get_id();
            m_stroke_id = string.Empty;
            m_joined_lines_list.AddRange(l.m_joined_lines_list);
        }

        /// <summary>
        /// Unlike the copy constructor, this takes the other line's id and shares its joined list
        /// object, so later additions through either line appear in both.
        /// </summary>
        public void set_line(Line l)
        {
            base.set_line(l);
            m_id = l.get_id();
            m_joined_lines_list = l.get_joined_lines();
        }

        public int get_id()
        {
            return m_id;
        }

        public List<Line> get_joined_lines()
        {
            return m_joined_lines_list;
        }

        public void add_joined_line(Line l)
        {
            if(!RecCommon.is_list_contains_line(m_joined_lines_list, l))
            {
                m_joined_lines_list.Add(l);
            }
        }

        /// <summary>
        /// Removes the link only from this line's list; the other line still lists this one.
        /// </summary>
        public void remove_joined_line(Line l)
        {
            if(RecCommon.is_list_contains_line(m_joined_lines_list, l))
            {
                m_joined_lines_list.Remove(l);
            }
        }

        public void find_joined_line(List<Line> lines)
        {
            int num = lines.Count;
            for(int i = 0;i < num;i++)
            {
                // Skips this line by reference so a line is never linked to itself.
                if (ReferenceEquals(lines[i], this))
                    continue;
                is_joined(lines[i]);
            }
        }

        /// <summary>
        /// Returns true at once if l is already linked. Otherwise it tests start-start, start-end,
        /// end-start and end-end distances against 40, in that order. On the first match it adds l
        /// here directly and adds this to l through add_joined_line, which skips duplicates on l's
        /// side.
        /// </summary>
        public bool is_joined(Line l)
        {
            if (RecCommon.is_list_contains_line(m_joined_lines_list,l))
                return true;

            if(40 >= RecCommon.get_point2point_dis(m_start_point,l.get_start_point()))
            {
                m_joined_lines_list.Add(l);
                l.add_joined_line(this);
                return true;
            }
            else if (40 >= RecCommon.get_point2point_dis(m_start_point, l.get_end_point()))
            {
                m_joined_lines_list.Add(l);
                l.add_joined_line(this);
                return true;
            }
            else if (40 >= RecCommon.get_point2point_dis(m_end_point, l.get_start_point()))
            {
                m_joined_lines_list.Add(l);
                l.add_joined_line(this);
                return true;
            }
            else if (40 >= RecCommon.get_point2point_dis(m_end_point, l.get_end_point()))
            {
                m_joined_lines_list.Add(l);
                l.add_joined_line(this);
                return true;
            }


            return false;
        }

        
    }
}
