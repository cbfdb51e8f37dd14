/*
 * Holds one area operation as plain data: its kind (remove, move or down-to-screen) and, for a
 * move, five coordinate pairs and a Matrix.
 */
using System.Windows;
using System.Windows.Media;

namespace ZalvaLor.Area
{
    public class AreaItem
    {
        public enum AreaOperate
        {
            Remove,
            Move,
            DownToScreen
        }
        public AreaOperate Operate;

        //操作类型为[MOVE]时
        public double X1;
        public double Y1;
        public double X2;
        public double Y2;
        public double X3;
        public double Y3;
        public double X4;
        public double Y4;
        public double X5;
        public double Y5;
        public Matrix MoveMatrix;
    }
}
