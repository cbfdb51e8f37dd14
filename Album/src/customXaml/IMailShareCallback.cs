/*
 * Callbacks a mail share reports to when it starts and when it fails.
 */
namespace Album.customXaml
{
    /// <summary>
    /// 邮件分享回调
    /// </summary>
    public interface IMailShareCallback
    {
        void onStart();
        void onFail();
    }
}
