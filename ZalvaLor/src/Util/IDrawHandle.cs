using System;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Controls;
using RecFigureLib;
using System.Windows.Media.Effects;
using log4net;
using System.Windows.Interop;
using ZalvaLor.Util;

namespace ZalvaLor.Util
{
/// <summary>
    /// 点到来时将其转化为Stroke的类的接口
    /// </summary>
    public interface IDrawHandle
    {
        /// <summary>
        /// 设置Stroke转换完后的事件
        /// </summary>
        /// <param name="action"></param>
        void SetOnCommand(Action<PointItem> action);
        /// <summary>
        /// 接受点
        /// </summary>
        /// <param name="point"></param>
        void ReceiveCommand(PointItem point);
        /// <summary>
        /// 画笔的Mac
        /// </summary>
        string MAC { set;get; }
        /// <summary>
        /// Switches whether incoming points are used for area selection.
        /// </summary>
        bool UsingAreaSelect { get; set; }
        /// <summary>
        /// 当前是否能进行写操作
        /// </summary>
        /// 用于控制ppt中是否能写入等
        Func<bool> WriteAble { set; get; }
        /// <summary>
        /// 开始进行点绘制的准备
        /// </summary>
        void Start();
        /// <summary>
        /// 结束进行点绘制的准备
        /// </summary>
        void Stop();
        /// <summary>
        /// 是否使用擦除扩展
        /// </summary>
        bool IsUsingEraseEx { get; set; }
        /// <summary>
        /// 是否记录包信息
        /// </summary>
        bool IsWriteRemoteMessageLog { get; set; }
        /// <summary>
        /// 是否在第一个点按下的时候就加入到笔画集合中
        /// </summary>
        bool IsAddPointInDown { set; }
    }
}
