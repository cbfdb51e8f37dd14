/*
 * Bundles a touch point with a device id and a count, held as plain public fields.
 */
using System.Windows;
using System.Windows.Ink;
using RecFigureLib;
using log4net;
using ZalvaLor.Touch;
using ZalvaLor.Util;

namespace ZalvaLor
{
    public struct EraseHiTouchPoint
    {
        public HiTouchPoint HiTouchPoint;
        public int countTime;
        public int deviceId;
    }
}
