using System;

using System.Windows.Ink;
using RecFigureLib;
using log4net;

using ZalvaLor.Util;

namespace ZalvaLor.Util
{
    /// <summary>
    /// 翻页的接口
    /// </summary>
    public interface IPageHandle
    {
        /// <summary>
        /// 设置对翻页的处理
        /// </summary>
        /// <param name="action"></param>
        void SetOnCommand(Action<PointItem> action);
        /// <summary>
        /// 添加一页
        /// </summary>
        void OnAddPage();
        /// <summary>
        /// 下一页
        /// </summary>
        void OnNextPage();
        /// <summary>
        /// 前一页
        /// </summary>
        void OnPrvePage();
        /// <summary>
        /// 选择页
        /// </summary>
        /// <param name="pageIndex">页号</param>
        void OnSelectPage(int pageIndex);
        /// <summary>
        /// 删除一页
        /// </summary>
        /// <param name="pageIndex">页号</param>
        void OnRemovePage(int pageIndex);
        /// <summary>
        /// 回退
        /// </summary>
        void OnUndo();
        /// <summary>
        /// 重做
        /// </summary>
        void OnRedo();
        /// <summary>
        /// Handlers that OnUndo and OnRedo presumably call.
        /// </summary>
        void SetUndoAction(Action action);
        void SetRedoAction(Action action);
        /// <summary>
        /// 设置添加页发生时的事件
        /// </summary>
        /// <param name="action"></param>
        void SetAddPageAction(Action action);
        /// <summary>
        /// 设置下一页的事件
        /// </summary>
        /// <param name="action"></param>
        void SetNextPageAction(Action action);
        /// <summary>
        /// 设置上一页的事件
        /// </summary>
        /// <param name="action"></param>
        void SetPrvePageAction(Action action);
        /// <summary>
        /// 设置选择页的事件
        /// </summary>
        /// <param name="action"></param>
        void SetSelectPageAction(Action<int> action);
        /// <summary>
        /// 设置删除页的事件
        /// </summary>
        /// <param name="action"></param>
        void SetRemovePageAction(Action<int> action);
        /// <summary>
        /// 远程的翻页
        /// </summary>
        /// <param name="item">命令</param>
        /// <returns></returns>
        bool OnRemotePage(PointItem item);
        /// <summary>
        /// Handlers set here are called when a remote command freezes or re-enables writing.
        /// </summary>
        void SetRemoteFrozenWriteAction(Action action);
        void SetRemoteEnableWriteAction(Action action);
    }
}
