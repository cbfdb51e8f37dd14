using System.Collections.Generic;
using System.Windows;
using Xunit;
using ZalvaLor;
using ZalvaLor.Util;

namespace Tests
{
    public class ZalvaLorTests
    {
        // The lasso test of SelectedClass: a point is inside a quad when the cross products of
        // opposite edges have the same sign; rectangles that only touch do not overlap.
        [Fact]
        public void SelectionHitTest()
        {
            Point tl = new Point(0, 0), bl = new Point(0, 10), br = new Point(10, 10), tr = new Point(10, 0);
            bool Inside(Point p) =>
                SelectedClass.GetCross(tl, bl, p) * SelectedClass.GetCross(br, tr, p) >= 0 &&
                SelectedClass.GetCross(bl, br, p) * SelectedClass.GetCross(tr, tl, p) >= 0;
            Assert.True(Inside(new Point(5, 5)));
            Assert.False(Inside(new Point(15, 5)));
            Assert.False(Inside(new Point(5, -1)));

            Assert.True(SelectedClass.isOverlap(new Rect(0, 0, 10, 10), new Rect(5, 5, 10, 10)));
            Assert.False(SelectedClass.isOverlap(new Rect(0, 0, 10, 10), new Rect(10, 0, 10, 10)));
        }

        // Removing entries from inside the callback must not skip the entry that follows one removed.
        [Fact]
        public void ThreadSafeCollectionsRemoveWhileIterating()
        {
            var dict = new HiThreadSafeDict<int, string>();
            Assert.True(dict.Add(1, "a"));
            Assert.False(dict.Add(1, "b"));
            dict.Add(2, "x");
            dict.Add(3, "x");
            dict.Add(4, "d");
            dict.ForeachByRemove((k, v) => v == "x");
            Assert.Equal(2, dict.Count);
            Assert.Equal("a", dict.Get(1, null));
            Assert.Null(dict.Get(2, null));

            var list = new HiThreadSafeList<int>();
            foreach (int i in new[] { 1, 2, 3, 4 })
            {
                list.Add(i);
            }
            list.Foreach(i => i == 2 || i == 3);
            var left = new List<int>();
            list.Foreach(i => left.Add(i));
            Assert.Equal(new[] { 1, 4 }, left);
        }
    }
}
