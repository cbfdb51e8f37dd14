namespace Album.customEnum
{
    /// <summary>
    /// 布局类型
    /// </summary>
    public enum LayoutType
    {
        ALBUM_TIME_LINE,
        ALBUM_WATERFALL,
        MEDIA_TIME,
        MEDIA_WATERFALL,
        ALBUM_MEDIA_WATERFALL,
        ALBUM_MEDIA_HANGER,
        ALBUM_CONTENT,
        ALL_SCREEN,
        // The album time line lays its albums out in a row: the same layout under its older name.
        ALBUM_WRAPPANEL = ALBUM_TIME_LINE
    }

    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileType
    {
        None,
        FILE_ALL_ALBUM,
        FILE_ALL_IMAGE,
        FILE_ALL_MEDIA,
        FILE_ALBUM_CONTENT,
        FILE_ALBUM,
        FILE_PIC,
        FILE_MEDIA
    }

    /// <summary>
    /// 移动类型
    /// </summary>
    public enum MoveType
    {
        FILE_CUT,
        FILE_COPY
    }
}
