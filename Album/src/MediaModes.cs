namespace Album
{
    /// <summary>
    /// 媒体类型
    /// </summary>
    public enum FrameWorkType
    {
        Null,
        Photo,
        Video
    }

    /// <summary>
    /// 相机模式
    /// </summary>
    public enum CameraMode
    {
        PhotoMode,
        VideoRecordMode,
        Recording
    }

    /// <summary>
    /// 预览画面模式
    /// </summary>
    public enum ScreenMode
    {
        None,
        Crop,
        FullScreen
    }
}
