/*
 * Declares a single Start entry point that takes an ILocalHandle.
 */
using Common;

namespace ZaldaLor.Local
{
    public interface ILocalFaced
    {
        /// <summary>
        /// 重新激活UDP连接
        /// </summary>
        void Start(ILocalHandle handle);
    }
}
