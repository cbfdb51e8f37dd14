/*
 * The base constructor has already loaded the page, so scrList and panel exist when this
 * constructor switches scrolling to horizontal only and changes the panel's orientation.
 */
using System.Windows.Controls;

namespace Album.customXaml
{
    /// <summary>
    /// 挂墙视图：与 AlbumMediaWaterfall 相同，照片排成一行横向滚动
    /// </summary>
    public class AlbumMediaHanger : AlbumMediaWaterfall
    {
        public AlbumMediaHanger()
        {
            scrList.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrList.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            panel.Orientation = Orientation.Vertical;
        }
    }
}
