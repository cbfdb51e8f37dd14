/*
 * Declares the internal contract for wiring board-data save and redraw callbacks, then starting a
 * course session.
 */
using GardeFenRemote;
using System;

namespace ZaldaLor
{
    interface IAuthorityAdapter
    {
        void SetClassService(string url);
        void SetOnSaveBoardData(Func<byte[]> callback);
        void SetOnReDrawBoardData(Action<byte[]> callback);
        void Start(string courseId,string userName,bool isTeacher);

    }
}
