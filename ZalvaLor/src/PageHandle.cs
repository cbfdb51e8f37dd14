/*
 * Passes page and edit commands between the local UI and a remote side. Local calls such as OnUndo
 * or OnSelectPage wrap the command in a PointItem and hand it to the single callback set by
 * SetOnCommand. Incoming PointItems go through OnRemotePage, which calls the handler registered by
 * the matching Set...Action method. The handlers and the outgoing callback are plain fields that
 * start as null, so each must be registered before its command has any effect.
 */
using System;
using ZalvaLor.Util;

namespace ZalvaLor
{
    /// <summary>
    /// IPageHandle接口实现类
    /// </summary>
    public class PageHandle : IPageHandle
    {
        /// <summary>
        /// Handlers for commands arriving through OnRemotePage; each stays null until its
        /// Set...Action method is called, and while it is null the matching command does nothing.
        /// </summary>
        private Action<int> onRemovePage = null;
        private Action onPrvePage = null;
        private Action onNextPage = null;
        private Action onAddPage = null;
        private Action<int> onSelectPage = null;
        private Action onUndo = null;
        private Action onRedo = null;
        private Action onRemoteFrozenWrite = null;
        private Action onRemoteEnableWrite = null;
        /// <summary>
        /// Outgoing sink for every locally raised command; while it is null, all On... methods
        /// return without building a PointItem.
        /// </summary>
        private Action<PointItem> drawAction = null;
        private GardeFenInkCanvas canvas = null;

        public PageHandle(GardeFenInkCanvas canvas)
        {
            this.canvas = canvas;
        }

        /// <summary>
        /// Only one outgoing callback is kept, so a later call replaces the earlier one.
        /// </summary>
        public void SetOnCommand(Action<PointItem> action)
        {
            drawAction = action;
        }

        public void OnUndo()
        {
            OnSimpleCommand(PointItem.CommandAction.Undo);
        }

        public void OnRedo()
        {
            OnSimpleCommand(PointItem.CommandAction.Redo);
        }
        public void OnAddPage()
        {
            OnSimpleCommand(PointItem.CommandAction.AddPage);
            
        }
        public void OnNextPage()
        {
            OnSimpleCommand(PointItem.CommandAction.NextPage);
        }
        public void OnPrvePage()
        {
            OnSimpleCommand(PointItem.CommandAction.PreviousPage);
        }

        public void OnFrozenWrite()
        {
            OnSimpleCommand(PointItem.CommandAction.FrozenWtrite);
        }

        public void OnEnableWrite()
        {
            OnSimpleCommand(PointItem.CommandAction.EnableWtrite);
        }

        /// <summary>
        /// Unlike OnSimpleCommand, this carries the page index in the item so the receiver can pass
        /// it on to its onSelectPage handler.
        /// </summary>
        public void OnSelectPage(int pageIndex)
        {
            if (null == drawAction)
            {
                return;
            }
            PointItem item = new PointItem();
            item.CmdAction = PointItem.CommandAction.SelectPage;
            item.PageIndex = pageIndex;
            drawAction(item);
        }


        /// <summary>
        /// Sends DeletePage with the index of the page to remove; on the receiving side
        /// OnRemotePage routes it to onRemovePage.
        /// </summary>
        public void OnRemovePage(int pageIndex)
        {
            if (null == drawAction)
            {
                return;
            }
            PointItem item = new PointItem();
            item.CmdAction = PointItem.CommandAction.DeletePage;
            item.PageIndex = pageIndex;
            drawAction(item);
        }

        public void SetAddPageAction(Action action)
        {
            onAddPage = action;
        }

        public void SetNextPageAction(Action action)
        {
            onNextPage = action;
        }

        public void SetPrvePageAction(Action action)
        {
            onPrvePage = action;
        }

        public void SetSelectPageAction(Action<int> action)
        {
            onSelectPage = action;
        }


        public void SetRemovePageAction(Action<int> action)
        {
            onRemovePage = action;
        }

        public void SetUndoAction(Action action)
        {
            onUndo = action;
        }
        public void SetRedoAction(Action action)
        {
            onRedo = action;
        }
        public void SetRemoteFrozenWriteAction(Action action)
        {
            onRemoteFrozenWrite = action;
        }
        public void SetRemoteEnableWriteAction(Action action)
        {
            onRemoteEnableWrite = action;
        }

        /// <summary>
        /// Shared path for commands without arguments: it builds a PointItem with only CmdAction
        /// set and never assigns PageIndex.
        /// </summary>
        private void OnSimpleCommand(PointItem.CommandAction action)
        {
            if (null == drawAction)
            {
                return;
            }
            PointItem item = new PointItem();
            item.CmdAction = action;
            drawAction(item) ;
        }

        /// <summary>
        /// Returns true whenever CmdAction is one of the nine page or edit commands, even if no
        /// handler is registered and nothing runs, and returns false for any other action so the
        /// caller can treat the item another way. For example, an incoming SelectPage item with
        /// PageIndex 3 calls onSelectPage(3) and returns true.
        /// </summary>
        public bool OnRemotePage(PointItem item)
        {
            switch(item.CmdAction)
            {
                case PointItem.CommandAction.AddPage:
                    {
                        if (null != onAddPage)
                        {
                            onAddPage();
                        }
                        return true;
                    }
                case PointItem.CommandAction.NextPage:
                    {
                        if (null != onNextPage)
                        {
                            onNextPage();
                        }
                        return true;
                    }
                case PointItem.CommandAction.PreviousPage:
                    {
                        if (null != onPrvePage)
                        {
                            onPrvePage();
                        }
                        return true;
                    }
                case PointItem.CommandAction.SelectPage:
                    {
                        if (null != onSelectPage)
                        {
                            onSelectPage(item.PageIndex);
                        }
                        return true;
                    }
                case PointItem.CommandAction.DeletePage:
                    {
                        if (null != onRemovePage)
                        {
                            onRemovePage(item.PageIndex);
                        }
                        return true;
                    }
                case PointItem.CommandAction.Undo:
                    {
                        if (null != onUndo)
                        {
                            onUndo();
                        }
                        return true;
                    }
                case PointItem.CommandAction.Redo:
                    {
                        if (null != onRedo)
                        {
                            onRedo();
                        }
                        return true;
                    }
                // FrozenWtrite and EnableWtrite, sent by OnFrozenWrite and OnEnableWrite, go to
                // the handlers set with SetRemoteFrozenWriteAction and SetRemoteEnableWriteAction.
                case PointItem.CommandAction.FrozenWtrite:
                    {
                        if (null != onRemoteFrozenWrite)
                        {
                            onRemoteFrozenWrite();
                        }
                        return true;
                    }
                case PointItem.CommandAction.EnableWtrite:
                    {
                        if (null != onRemoteEnableWrite)
                        {
                            onRemoteEnableWrite();
                        }
                        return true;
                    }
            }
            // Reached for any CmdAction not listed above; no handler is called.
            return false;
        }
    }
}
