/*
 * Tracks one eraser gesture: a primary device whose points go to TpList (touch) or PList (mouse),
 * plus spare touch points from other devices that land near the primary's last touch point.
 * Callers feed points through AddNewHiTouchPoint and AddSpareHiTouchPoint and call CountTimeFunc
 * as a periodic tick, which ages spares and counts idle ticks. Once idle ticks pass MAX_OUT_TIMES,
 * UpdateDeviceID hands the gesture to a spare device, or, with no spare waiting, isActive turns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Ink;
using ZalvaLor.Touch;
using ZalvaLor.Util;
using RecFigureLib;

namespace ZalvaLor
{
    public class EraseTouchClass
    {
        /// <summary>
        /// Idle-tick limit; the checks use strictly greater, so the 21st idle tick triggers a
        /// handover or the end of the gesture.
        /// </summary>
        private const int MAX_OUT_TIMES = 20;

        public int LastDeviceId;//最后一个触摸点DeviceID
        /// <summary>
        /// LastPoint holds the latest touch point and lastPoint the latest mouse point; a null
        /// touch point argument routes to the mouse fields.
        /// </summary>
        public HiTouchPoint LastPoint;//最后一个触摸点Point
        public Point lastPoint;

        public bool isActive = true;
        //Erase触摸点列表
        public List<HiTouchPoint> TpList = new List<HiTouchPoint>();
        public EraseImg EraseImage = null;
        /// <summary>
        /// Spare points keyed by device id, one entry per device, each with its own age counter
        /// that a refresh sets back to 0.
        /// </summary>
        public HiThreadSafeDict<int, EraseHiTouchPoint> SpareTouchList = new HiThreadSafeDict<int, EraseHiTouchPoint>();
        /// <summary>
        /// Grows only in CountTimeFunc while both point lists are empty; any new primary point
        /// resets it.
        /// </summary>
        private int countTime = 0;//手写结束倒计时
        //橡皮擦板宽度和高度
        public double eraserWidth = 0;
        public double eraserHeight = 0;

        //当前鼠标点列表
        public List<Point> PList = new List<Point>();

        /// <summary>
        /// When the first point comes from the mouse, LastPoint stays null, and
        /// AddSpareHiTouchPoint reads it.
        /// </summary>
        public EraseTouchClass(int deviceId, HiTouchPoint tPoint, Point point)
        {
            LastDeviceId = deviceId;
            if (tPoint != null)
            {
                LastPoint = tPoint;
                TpList.Add(tPoint);
            }
            else
            {
                lastPoint = point;
                PList.Add(point);
            }
        }

        /// <summary>
        /// 添加下一个点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool AddNewHiTouchPoint(HiTouchPoint tPoint, Point point)
        {

            countTime = 0;
            lock (TpList)
            {
                if (tPoint != null)
                {
                    LastPoint = tPoint;
                    TpList.Add(tPoint);
                }
                else
                {
                    lastPoint = point;
                    PList.Add(point);
                }
            }
            return true;
        }

        /// <summary>
        /// 添加下一个备用点
        /// </summary>
        /// <param name="tPoint"></param>
        /// <returns></returns>
        public bool AddSpareHiTouchPoint(int devieId, HiTouchPoint tPoint)
        {
            if (null == tPoint) return false;

            // A spare counts only within 500 units of LastPoint on both axes: with the last point
            // at (100,100), (550,300) is kept, while (700,100) is rejected and the device's old
            // spare, if any, is dropped.
            if (Math.Abs(tPoint.Position.X - LastPoint.Position.X) < 500 && Math.Abs(tPoint.Position.Y - LastPoint.Position.Y) < 500)
            {
                // Both branches store a fresh entry with age 0, replacing any earlier entry for
                // the device.
                if (SpareTouchList.ContainsKey(devieId))
                {
                    EraseHiTouchPoint etp = new EraseHiTouchPoint();
                    etp.HiTouchPoint = tPoint;
                    etp.countTime = 0;
                    etp.deviceId = devieId;
                    SpareTouchList.AddOrEdit(devieId, etp);
                }
                else
                {
                    EraseHiTouchPoint etp = new EraseHiTouchPoint();
                    etp.HiTouchPoint = tPoint;
                    etp.countTime = 0;
                    etp.deviceId = devieId;
                    SpareTouchList.Add(devieId, etp);
                }

                // A spare arriving after the idle limit hands the gesture over at once instead of
                // waiting for the next tick.
                if (countTime > MAX_OUT_TIMES)
                {
                    UpdateDeviceID();
                }

                return true;
            }
            else
            {
                if (SpareTouchList.ContainsKey(devieId))
                {
                    SpareTouchList.Remove(devieId);
                }
            }

            return false;
        }


        /// <summary>
        /// 添加上一个备用点
        /// </summary>
        /// <param name="tPoint"></param>
        /// <returns></returns>
        public bool AddUpSpareHiTouchPoint(int devieId, HiTouchPoint tPoint)
        {
            // Returns true whether or not the device had a spare entry.
            if (SpareTouchList.ContainsKey(devieId))
            {
                SpareTouchList.Remove(devieId);
            }
            return true;
        }

        /// <summary>
        /// 更新当前ID
        /// </summary>
        /// <returns></returns>
        public bool UpdateDeviceID()
        {
            // Both lists are emptied, and only TpList gets the spare's point, so the gesture
            // continues as touch input.
            countTime = 0;
            TpList.Clear();
            PList.Clear();
            if (SpareTouchList.Count > 0)
            {
                // The new primary is the entry Last() returns; every other spare is discarded.
                HiTouchPoint hp = SpareTouchList.Last().Value.HiTouchPoint;
                TpList.Add(hp);
                LastDeviceId = SpareTouchList.Last().Key;
                LastPoint = hp;
                SpareTouchList.Clear();
            }
            return true;
        }

        /// <summary>
        /// 计时器
        /// </summary>
        /// <returns></returns>
        public int CountTimeFunc()
        {
            // After construction, both lists are empty only once UpdateDeviceID has cleared them.
            if (TpList.Count > 0 || PList.Count > 0)
            {
                countTime = 0;
            }
            else
            {
                countTime++;
            }
            // Entries are copied out first, so the ages are written back with AddOrEdit outside
            // the Foreach callback.
            List<KeyValuePair<int, EraseHiTouchPoint>> spares = new List<KeyValuePair<int, EraseHiTouchPoint>>();
            SpareTouchList.Foreach((key, etp) => spares.Add(new KeyValuePair<int, EraseHiTouchPoint>(key, etp)));
            foreach (var kv in spares)
            {
                EraseHiTouchPoint aged = kv.Value;
                aged.countTime += 1;
                SpareTouchList.AddOrEdit(kv.Key, aged);
            }
            // A spare that is not refreshed reaches age 5 on its fifth tick and is removed then.
            SpareTouchList.ForeachByRemove((key, etp) =>
            {
                if (etp.countTime > 4)
                {
                    return true;
                }
                return false;
            });
            // Past the idle limit, a waiting spare takes over; otherwise the gesture is marked
            // inactive.
            if(countTime > MAX_OUT_TIMES)
            {
                if(SpareTouchList.Count > 0)
                {   
                    UpdateDeviceID();
                }
                else
                {
                    isActive = false;
                }
            }
            return countTime;
        }
    }
    /// <summary>
    /// Both touch checks ignore their arguments and return true.
    /// </summary>
    public class EraseTouchHelper
    {
        /// <summary>
        /// 触控板 TouchDown 事件
        /// </summary>
        /// <param name="tp"></param>
        /// <returns></returns>
        public static bool CheckHiTouchPointDown(HiTouchPoint tp, int touchId)
        {
            return true;
        }
        /// <summary>
        /// 触控板 TouchMove 事件
        /// </summary>
        /// <param name="tp"></param>
        /// <returns></returns>
        private static bool CheckHiTouchPointMove(HiTouchPoint tp, int touchId)
        {
            return true;
        }
    }
}
