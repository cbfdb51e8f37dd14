/*
 * Contract for turning received bytes into a PointItem and a PointItem back into bytes.
 */
using ZalvaLor;

namespace GardeFenParser {
    public interface IRemoteParser {
    PointItem CreatePointItem( byte[] bytes, string mac );
        byte[] CreateMessage(PointItem item);
    }
}
