/*
 * Declares how local communication is started with an ILocalHandle.
 */
using ZaldaLor.Local;

namespace ZaldaLor
{
    public interface ILocalCommunication
    {
        void StartLocalCommunication(ILocalHandle localHandle);
    }
}
