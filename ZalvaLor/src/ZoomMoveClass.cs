/*
 * Turns multi-touch samples into panning and zooming of a PathGrid. The caller keeps the previous
 * and current samples as dictionaries keyed by device id, along with the reference points, mode
 * and counters, and passes them in by ref; the class itself holds no state. GetZoomOrMoveMode or
 * GetZoomMoveModeWithCoExist classify a gesture by comparing the directions the touches travelled
 * between the two samples. Similar directions mean a move, while opposed directions or a changing
 * gap between fingers mean a zoom. GetZoomRefPoints picks the pair of touches whose gap measures
 * the zoom. MoveProcess and ZoomProcess then apply the offset or scale step through
 * OperationClass.toolDef, which must be assigned before they run.
 */
using ZalvaLor.Touch;
using Microsoft.Expression.Interactivity.Input;
using RecFigureLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaLor
{
    public class ZoomMoveClass
    {
        /// <summary>
        /// Number of calls that GetZoomOrMoveMode only counts before it starts recording samples.
        /// </summary>
        public const int ZOOM_MOVE_POINT_THRESHHOLD = 10;
        /// <summary>
        /// UNKNOWN is the result when neither the move test nor the zoom test passes. ZOOM_MOVE is
        /// produced only by GetZoomMoveModeWithCoExist.
        /// </summary>
        public enum CurrentZoomMoveMode{
            MOVE, ZOOM,ZOOM_MOVE, UNKNOWN
        }
        /// <summary>
        /// Control state that persists across calls of GetZoomMoveModeWithCoExist; the caller
        /// stores it and passes it back by ref.
        /// </summary>
        public enum NowControlModel
        {
            JudgeZoomOrMove,//判断是放大还是移动
            Moving,//当前是移动
            Zoom//当前是放大
        }
        /// <summary>
        /// Classifies the gesture from the spread of movement directions. It may set moveRefPoint,
        /// but it leaves both zoom reference points unchanged.
        /// </summary>
        public static void GetZoomMoveMode(Dictionary<int, HiTouchPoint> lastZoomMoveDevDict, Dictionary<int, HiTouchPoint> currZoomMoveDevDict,ref CurrentZoomMoveMode zoomMoveMode, ref KeyValuePair<int, HiTouchPoint> moveRefPoint, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint1, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint2) 
        {
            zoomMoveMode = CurrentZoomMoveMode.UNKNOWN;
            // Starting at Int32.MaxValue guarantees the first shared touch is taken as the current
            // minimum.
            double MinOffsetDist = Int32.MaxValue;//最小移动距离
            double MaxOffsetdist = Int32.MinValue;//最大移动距离
            int MinOffsetPointId = 0;//最小移动距离的点ID
            double max_angle = Double.MinValue, min_angle = Double.MaxValue,angle=0.0;
            // Only touches present in both samples take part; touches that were just added or
            // lifted are ignored.
            foreach (var key in lastZoomMoveDevDict.Keys)
            {
                if (currZoomMoveDevDict.ContainsKey(key))
                {
                    double curr_x_offset = currZoomMoveDevDict[key].Position.X - lastZoomMoveDevDict[key].Position.X;
                    double curr_y_offset = currZoomMoveDevDict[key].Position.Y - lastZoomMoveDevDict[key].Position.Y;
                    // Direction of travel in degrees, in the range -180 to 180.
                    double curr_angle = Math.Atan2(curr_y_offset, curr_x_offset) * 180 / Math.PI;
                    double curr_offset_distance = Math.Sqrt(curr_x_offset * curr_x_offset + curr_y_offset * curr_y_offset);
                    if (curr_offset_distance < MinOffsetDist)
                    {
                        MinOffsetDist = getDistance(currZoomMoveDevDict[key].Position,lastZoomMoveDevDict[key].Position);
                        MinOffsetPointId = key;
                    }
                    else if (curr_offset_distance > MaxOffsetdist) 
                    {
                        MaxOffsetdist = getDistance(currZoomMoveDevDict[key].Position, lastZoomMoveDevDict[key].Position);
                    }
                    min_angle = min_angle > curr_angle ? curr_angle : min_angle;
                    max_angle = max_angle > curr_angle ? max_angle : curr_angle;
                }
            }
            // Folds the spread into 0..180, so that near-opposite raw angles count as close. For
            // example, 170 and -170 give 340, which becomes 20: both touches are heading left.
            angle = Math.Abs(max_angle - min_angle);
            if (angle > 180) angle = 360 - angle;
            // A move needs at least two touches, with even the slowest one travelling more than 1
            // unit, and all directions within 91 degrees of each other.
            if (lastZoomMoveDevDict.Count >= 2 && MinOffsetDist > 1)   
            {
                if (angle < 91)
                {
                    zoomMoveMode = CurrentZoomMoveMode.MOVE;
                    // The slowest touch's previous sample becomes the anchor that MoveProcess
                    // measures from.
                    moveRefPoint = new KeyValuePair<int,HiTouchPoint>(MinOffsetPointId,lastZoomMoveDevDict[MinOffsetPointId]);
                   return;
                }
            }
            // Directions more than 150 degrees apart mean the fingers are travelling against each
            // other.
            if (angle > 150) zoomMoveMode = CurrentZoomMoveMode.ZOOM;
        }
        /// <summary>
        /// Straight-line distance between the two points.
        /// </summary>
        private static double getDistance(Point p1, Point p2) 
        {
            double xoffset = Math.Abs(p1.X - p2.X), yoffset = Math.Abs(p1.Y - p2.Y);
            return Math.Sqrt(xoffset * xoffset + yoffset * yoffset);        
        }

        /// <summary>
        /// Computes the pan offset from the anchor touch, applies it to the grid and its excel
        /// grids, and returns that offset.
        /// </summary>
        public static Vector MoveProcess(Dictionary<int, HiTouchPoint> lastZoomMoveDevDict, Dictionary<int, HiTouchPoint> currZoomMoveDevDict, ref KeyValuePair<int, HiTouchPoint> moveRefPoint, PathGrid pathgrid) 
        {
            double offsetX=0,offsetY=0;
            if (currZoomMoveDevDict.ContainsKey(moveRefPoint.Key))
            {
                // For example, an anchor stored at (100,100) with a current sample at (104,97)
                // gives an offset of (4,-3).
                offsetX = currZoomMoveDevDict[moveRefPoint.Key].Position.X - moveRefPoint.Value.Position.X;
                offsetY = currZoomMoveDevDict[moveRefPoint.Key].Position.Y - moveRefPoint.Value.Position.Y;
                // Storing the current sample means the next call measures only the movement made
                // since this one.
                moveRefPoint = new KeyValuePair<int, HiTouchPoint>(moveRefPoint.Key, currZoomMoveDevDict[moveRefPoint.Key]);
            }
            else 
            {
                // When the anchor touch has been lifted, the shared touch that moved least becomes
                // the new anchor, and its own step supplies the offset. With no shared touch, the
                // offset stays at (0,0).
                double minDistance = -1;
                foreach(int key in lastZoomMoveDevDict.Keys){
                    if (currZoomMoveDevDict.ContainsKey(key)) {
                        if (minDistance == -1 || getDistance(currZoomMoveDevDict[key].Position, lastZoomMoveDevDict[key].Position) < minDistance)
                        {
                            minDistance = getDistance(currZoomMoveDevDict[key].Position, lastZoomMoveDevDict[key].Position);
                            moveRefPoint = new KeyValuePair<int, HiTouchPoint>(key, lastZoomMoveDevDict[key]);
                            offsetX = currZoomMoveDevDict[key].Position.X - moveRefPoint.Value.Position.X;
                            offsetY = currZoomMoveDevDict[key].Position.Y - moveRefPoint.Value.Position.Y;
                            moveRefPoint = new KeyValuePair<int, HiTouchPoint>(key, currZoomMoveDevDict[key]);
                        }
                    }
                }
            }
            // Move is called even when the offset is zero.
            OperationClass.toolDef.Move(pathgrid, pathgrid.excel_grids, offsetX, offsetY);
            return new Vector(offsetX, offsetY);
        }

        /// <summary>
        /// Applies one damped zoom step around the reference pair. It returns 1 if the step would
        /// take zoomScale below 30, 2 if it would go above 300, and 0 otherwise. A 0 result covers
        /// both an applied zoom and a skipped one.
        /// </summary>
        public static int ZoomProcess(Dictionary<int, HiTouchPoint> lastZoomMoveDevDict, Dictionary<int, HiTouchPoint> currZoomMoveDevDict, PathGrid currPathGrid, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint1, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint2,ref double zoomScale)
        {
            // The old gap comes from the positions stored in the reference points, not from
            // lastZoomMoveDevDict.
            double prevClosestDistance = getDistance(zoomRefPoint1.Value.Position, zoomRefPoint2.Value.Position);
            HiTouchPoint currStartPoint = null, currClosestPoint=null;
            if (currZoomMoveDevDict.ContainsKey(zoomRefPoint1.Key)) 
            {
                currStartPoint = currZoomMoveDevDict[zoomRefPoint1.Key];
            }
            if (currZoomMoveDevDict.ContainsKey(zoomRefPoint2.Key))
            {
                currClosestPoint = currZoomMoveDevDict[zoomRefPoint2.Key];
            }
            // Without the first reference touch there is nothing to measure against, so no zoom is
            // applied.
            if (currStartPoint == null) return 0;
            // The second reference touch has been lifted. A touch still present can replace it
            // only if its distance from the first reference exceeds the old gap.
            if (currClosestPoint == null) 
            {
                foreach (int key in lastZoomMoveDevDict.Keys)
                {
                    if (key != zoomRefPoint1.Key && currZoomMoveDevDict.ContainsKey(key))
                    {
                        zoomRefPoint2 = new KeyValuePair<int, HiTouchPoint>(key, lastZoomMoveDevDict[key]);
                        double curDistance = getDistance(zoomRefPoint1.Value.Position,zoomRefPoint2.Value.Position);
                        if (curDistance > prevClosestDistance)
                        {
                            prevClosestDistance = curDistance;
                            currClosestPoint = currZoomMoveDevDict[key];
                        }
                    }
                }
            }
            if (currClosestPoint == null) return 0;
            double currDistance1 = getDistance(currStartPoint.Position, currClosestPoint.Position);
            // Only a fifth of the change in gap is applied per call. For example, a ratio of 1.5
            // becomes 1.1, and a ratio of 0.5 becomes 0.9.
            double scale = currDistance1 / prevClosestDistance;
            if (scale > 1) 
            {
                scale = 1 + (scale - 1) / 5;
            }
            else
                scale = 1 - (1 - scale) / 5;
            // The zoom centres on the midpoint of the two stored reference positions.
            Point center = new Point((zoomRefPoint1.Value.Position.X + zoomRefPoint2.Value.Position.X) / 2, (zoomRefPoint1.Value.Position.Y + zoomRefPoint2.Value.Position.Y) / 2);
            Console.WriteLine("scale :" + scale);
            // zoomScale accumulates the applied steps. For example, 100 times 1.1 gives 110.
            double newScale = zoomScale * scale;
            // zoomScale and the grid change only inside the 30..300 band; ZoomOutZoomIn receives
            // the step, not the total. For example, 290 times 1.1 gives 319, which returns 2 and
            // leaves zoomScale at 290.
            if (newScale >= 30 && newScale <= 300)
            {
                Console.WriteLine("newScale ：" + newScale);
                zoomScale = newScale;
                OperationClass.toolDef.ZoomOutZoomIn(currPathGrid, currPathGrid.excel_grids, scale, center);
            }
            else 
            {
                if (newScale < 30) {
                    return 1;
                }
                if (newScale > 300) {
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Chooses or refreshes the two touches whose gap drives ZoomProcess. On Down it picks a
        /// fresh pair; on Move it tracks the existing one. Any other action changes nothing.
        /// </summary>
        public static void GetZoomRefPoints(PointItem.CommandAction cmdActionType,Dictionary<int, HiTouchPoint> lastZoomMoveDevDict, Dictionary<int, HiTouchPoint> currZoomMoveDevDict,ref KeyValuePair<int, HiTouchPoint> zoomRefPoint1, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint2, ref bool lostRefPoint) 
        {
            double maxDistance = -1;
            int max_id =-1;
            if (cmdActionType == PointItem.CommandAction.Down)
            {
                // Each entry sums its distances only to the entries after it in enumeration order.
                // With touches A, B and C, A scores AB+AC and B scores BC; the highest score
                // becomes the first reference.
                for (int i = 0; i < lastZoomMoveDevDict.Count - 1; i++) 
                {
                    double curDistance = 0;
                      for(int j=i+1;j<lastZoomMoveDevDict.Count;j++){
                          curDistance += getDistance(lastZoomMoveDevDict.ElementAt(i).Value.Position, lastZoomMoveDevDict.ElementAt(j).Value.Position);//距离之和
                      }
                      if (maxDistance < curDistance) 
                      {
                          maxDistance = curDistance;
                          max_id = lastZoomMoveDevDict.ElementAt(i).Key;
                          zoomRefPoint1 = new KeyValuePair<int, HiTouchPoint>(lastZoomMoveDevDict.ElementAt(i).Key, lastZoomMoveDevDict.ElementAt(i).Value);
                }
                    
                }
                maxDistance = -1;
                // The second reference is the touch farthest from the first one.
                for (int i = 0; i < lastZoomMoveDevDict.Count; i++)
                { 
                    if(lastZoomMoveDevDict.ElementAt(i).Key == max_id)continue;
                    if (getDistance(zoomRefPoint1.Value.Position, lastZoomMoveDevDict.ElementAt(i).Value.Position) > maxDistance) 
                    {
                        maxDistance = getDistance(zoomRefPoint1.Value.Position, lastZoomMoveDevDict.ElementAt(i).Value.Position);
                        zoomRefPoint2 = new KeyValuePair<int, HiTouchPoint>(lastZoomMoveDevDict.ElementAt(i).Key, lastZoomMoveDevDict[lastZoomMoveDevDict.ElementAt(i).Key]);
                    }
                }
                lostRefPoint = false;
            }
            else if (cmdActionType == PointItem.CommandAction.Move) 
            {
                // Tracking continues only while the first reference is still down and at least two
                // touches remain.
                if (currZoomMoveDevDict.ContainsKey(zoomRefPoint1.Key) && currZoomMoveDevDict.Count >= 2)
                {
                    // The first reference is refreshed to its current sample, so ZoomProcess
                    // measures the gap from the latest positions.
                    zoomRefPoint1 = new KeyValuePair<int, HiTouchPoint>(zoomRefPoint1.Key, currZoomMoveDevDict[zoomRefPoint1.Key]);
                    // If the second reference has been lifted, it is replaced with the entry of
                    // lastZoomMoveDevDict farthest from the refreshed first reference.
                    if (!currZoomMoveDevDict.ContainsKey(zoomRefPoint2.Key))
                    {
                        maxDistance = -1;
                        for (int i = 0; i < lastZoomMoveDevDict.Count; i++)
                        {
                            if(lastZoomMoveDevDict.ElementAt(i).Key == zoomRefPoint1.Key)continue;
                            if (getDistance(zoomRefPoint1.Value.Position, lastZoomMoveDevDict.ElementAt(i).Value.Position) > maxDistance)
                            {
                                maxDistance = getDistance(zoomRefPoint1.Value.Position, lastZoomMoveDevDict.ElementAt(i).Value.Position);
                                zoomRefPoint2 = new KeyValuePair<int, HiTouchPoint>(lastZoomMoveDevDict.ElementAt(i).Key, lastZoomMoveDevDict[lastZoomMoveDevDict.ElementAt(i).Key]);
                            }
                        }
                    }
                    else {
                        zoomRefPoint2 = new KeyValuePair<int, HiTouchPoint>(zoomRefPoint2.Key, currZoomMoveDevDict[zoomRefPoint2.Key]);
                    }
                    lostRefPoint = false;
                }
                else
                {
                    // Both references keep their old values, and the flag tells the caller they
                    // can no longer be tracked.
                    lostRefPoint = true;
                }
            }
        }

        /// <summary>
        /// Stores the incoming point for its device and reclassifies the gesture once both samples
        /// hold the same number of touches.
        /// </summary>
        public static void GetZoomOrMoveMode(int deviceId, HiTouchPoint HiTouchPoint, Dictionary<int, HiTouchPoint> lastZoomMoveDevDict, Dictionary<int, HiTouchPoint> currZoomMoveDevDict, ref CurrentZoomMoveMode currZoomMoveMode, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint1, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint2, ref KeyValuePair<int, HiTouchPoint> moveRefPoint, ref int currZoomMovePointCnt)
        {
            // Starting from zero, the first ten calls only increment the counter and record
            // nothing.
            if (currZoomMovePointCnt >= ZOOM_MOVE_POINT_THRESHHOLD)
            {
                // The current sample is modified while holding this dictionary's monitor; the
                // comparisons that follow run outside it.
                lock (currZoomMoveDevDict)
                {
                    if (currZoomMoveDevDict.ContainsKey(deviceId))
                    {
                        currZoomMoveDevDict.Remove(deviceId);
                    }
                    currZoomMoveDevDict.Add(deviceId, HiTouchPoint);
                }
                // When the touch counts differ, a touch has been added or lifted, and the previous
                // mode is kept.
                if (lastZoomMoveDevDict.Count == currZoomMoveDevDict.Count)
                {
                    if (currZoomMoveDevDict.Count >= 2)
                    {
                        ZoomMoveClass.GetZoomMoveMode(lastZoomMoveDevDict, currZoomMoveDevDict, ref currZoomMoveMode, ref moveRefPoint, ref zoomRefPoint1, ref zoomRefPoint2);
                    }
                    else {
                        // A single touch can only pan.
                        currZoomMoveMode = ZoomMoveClass.CurrentZoomMoveMode.MOVE;
                    }
                }
            }
            else
            {
                currZoomMovePointCnt++;
            }
        }

        /// <summary>
        /// Classifies like GetZoomMoveMode, but also steps nowControlModel through judging, moving
        /// and zooming, and lets a pan and a zoom be reported together as ZOOM_MOVE.
        /// </summary>
        public static void GetZoomMoveModeWithCoExist(Dictionary<int, HiTouchPoint> lastZoomMoveDevDict, Dictionary<int, HiTouchPoint> currZoomMoveDevDict, ref KeyValuePair<int, HiTouchPoint> moveRefPoint, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint1, ref KeyValuePair<int, HiTouchPoint> zoomRefPoint2, ref CurrentZoomMoveMode zoomMoveMode,ref NowControlModel nowControlModel,ref int timeNum,ref bool LostRefPoint)
        {
            zoomMoveMode = CurrentZoomMoveMode.UNKNOWN;
            double MinOffsetDist = Int32.MaxValue;//最小移动距离
            double MaxOffsetdist = Int32.MinValue;//最大移动距离
            int MinOffsetPointId = 0;//最小移动距离的点ID
            double max_angle = Double.MinValue, min_angle = Double.MaxValue;
            foreach (var key in lastZoomMoveDevDict.Keys)
            {
                if (currZoomMoveDevDict.ContainsKey(key))
                {
                    double curr_x_offset = currZoomMoveDevDict[key].Position.X - lastZoomMoveDevDict[key].Position.X;
                    double curr_y_offset = currZoomMoveDevDict[key].Position.Y - lastZoomMoveDevDict[key].Position.Y;
                    double curr_angle = Math.Atan2(curr_y_offset, curr_x_offset) * 180 / Math.PI;
                    // Unlike GetZoomMoveMode, the minimum and the maximum are checked
                    // independently, so one touch can set both.
                    if (Math.Sqrt(curr_x_offset * curr_x_offset + curr_y_offset * curr_y_offset) < MinOffsetDist)
                    {
                        MinOffsetDist = getDistance(currZoomMoveDevDict[key].Position, lastZoomMoveDevDict[key].Position);
                        MinOffsetPointId = key;
                    }
                    if (Math.Sqrt(curr_x_offset * curr_x_offset + curr_y_offset * curr_y_offset) > MaxOffsetdist)
                    {
                        MaxOffsetdist = getDistance(currZoomMoveDevDict[key].Position, lastZoomMoveDevDict[key].Position);
                    }
                    min_angle = min_angle > curr_angle ? curr_angle : min_angle;
                    max_angle = max_angle > curr_angle ? max_angle : curr_angle;
                }
            }
            double angle = Math.Abs(max_angle - min_angle);
            if (angle > 180) angle = 360 - angle;
            // The move threshold here is 0.2 instead of 1, so slow drags still count as moves.
            if (lastZoomMoveDevDict.Count >= 2 && MinOffsetDist > 0.2)   
            {
                if (angle < 91)
                {
                    zoomMoveMode = CurrentZoomMoveMode.MOVE;
                    moveRefPoint = new KeyValuePair<int, HiTouchPoint>(MinOffsetPointId, lastZoomMoveDevDict[MinOffsetPointId]);
                    // Only the judging state switches to Moving; a Zoom state is left as it is.
                    if (nowControlModel == NowControlModel.JudgeZoomOrMove)
                    {
                        nowControlModel = NowControlModel.Moving;
                    }
                }
            }
            // In the Moving state, two calls in a row with every touch nearly still return control
            // to judging. For example, a maximum step of 1.5 gives timeNum 1, and another such
            // step makes it 2, which resets the state. Any other call clears the count.
            if (MaxOffsetdist < 2 && angle < 91 && nowControlModel == NowControlModel.Moving)
            {
                timeNum++;//在移动的状态下
                if (timeNum > 1)
                {
                    nowControlModel = NowControlModel.JudgeZoomOrMove;
                    timeNum = 0;
                }
            }
            else { timeNum = 0; }

            // A sustained fast drag in the current state skips the zoom tests. The zoom references
            // are only moved to their previous samples, so a later zoom does not measure across
            // the drag.
            if ((nowControlModel == NowControlModel.Moving && MinOffsetDist > 5 && MinOffsetDist != 0 && (angle < 90 || angle > 300)) || (nowControlModel == NowControlModel.Zoom && (MinOffsetDist > 10 && MinOffsetDist != 0 && (angle < 90 || angle > 300)))) 
            {
                if (currZoomMoveDevDict.ContainsKey(zoomRefPoint1.Key) && lastZoomMoveDevDict.ContainsKey(zoomRefPoint1.Key))
                {
                    zoomRefPoint1 = new KeyValuePair<int, HiTouchPoint>(zoomRefPoint1.Key, lastZoomMoveDevDict[zoomRefPoint1.Key]);
                }
                if (currZoomMoveDevDict.ContainsKey(zoomRefPoint2.Key) && lastZoomMoveDevDict.ContainsKey(zoomRefPoint2.Key))
                {
                    zoomRefPoint2 = new KeyValuePair<int, HiTouchPoint>(zoomRefPoint2.Key, lastZoomMoveDevDict[zoomRefPoint2.Key]);
                }
            }
            else if (angle > 120)
            {
                zoomMoveMode = zoomMoveMode == CurrentZoomMoveMode.MOVE ? CurrentZoomMoveMode.ZOOM_MOVE : CurrentZoomMoveMode.ZOOM;
                LostRefPoint = false;
                if (nowControlModel == NowControlModel.JudgeZoomOrMove) nowControlModel = NowControlModel.Zoom;
            }
            else
            {
                // Compares the gap of every pair of shared touches between samples. For example, a
                // gap that grows from 200 to 207 changes by 7, which is more than 5, so the
                // gesture counts as a zoom, or as ZOOM_MOVE if MOVE was already set.
                foreach (int inKey1 in currZoomMoveDevDict.Keys)
                {
                    foreach (int inKey2 in currZoomMoveDevDict.Keys)
                    {
                        if (inKey1 != inKey2)
                        {
                            if (lastZoomMoveDevDict.ContainsKey(inKey1) && lastZoomMoveDevDict.ContainsKey(inKey2))
                            { //避免由于鼠标事件触发滞后导致的变化
                                double curDistance = getDistance(currZoomMoveDevDict[inKey1].Position, currZoomMoveDevDict[inKey2].Position);
                                double prevDistance = getDistance(lastZoomMoveDevDict[inKey1].Position, lastZoomMoveDevDict[inKey2].Position);
                                if (Math.Abs(curDistance - prevDistance) > 5)
                                {
                                    zoomMoveMode = zoomMoveMode == CurrentZoomMoveMode.MOVE ? CurrentZoomMoveMode.ZOOM_MOVE : CurrentZoomMoveMode.ZOOM;
                                    LostRefPoint = false;
                                    if (nowControlModel == NowControlModel.JudgeZoomOrMove) nowControlModel = NowControlModel.Zoom;
                                    // The first pair that qualifies decides the result, so the
                                    // remaining pairs are not checked.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
