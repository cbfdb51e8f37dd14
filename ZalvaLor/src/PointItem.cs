/*
 * Holds one input event for the ink canvas as a mutable record. It carries the command (a drawing
 * phase, a page action, undo/redo, a figure, an area, erasing and others), the input device and
 * its id, and the point with its colour, width, page and a `Mac` string. It also carries optional
 * payloads for background, figure, area, erasing, setting mode, send order and extra text. Callers
 * set the public fields and properties directly, and nothing is checked on assignment. The only
 * logic is the erase check: it answers false when there is no touch point and otherwise asks that
 * touch point.
 */
namespace ZalvaLor
{
    using ZalvaLor.Touch;
    using System.Windows;
    using System.Windows.Media;
    using ZalvaLor.Area;

    public sealed class PointItem
    {
        /// <summary>
        /// Left unassigned, `CmdAction` reads as `Erase`, because enum fields default to 0. For the
        /// same reason `Device` reads as `Mouse`.
        /// </summary>
        public CommandAction CmdAction;
        public InputDevice Device;
        public int DeviceId;
        /// <summary>
        /// While this stays null, `IsEraseModeByTouch` always returns false, whatever ratio and
        /// size it is given.
        /// </summary>
        public HiTouchPoint Tpoint = null;
        public Color color = Colors.White;
        public bool IsPenFront = false;
        /// <summary>
        /// Defaults for a new item: a 0.5 stroke width and a width ratio of 1.0. Neither is used by
        /// the erase check below.
        /// </summary>
        public double DrawWidth = 0.5;
        public Point point;
        public double WidthRatio = 1.0;
        public int PageIndex = 0;
        public string Mac = string.Empty;
        private PathGrid.SelectedBackgroundManage backGround;
        private FigureItem figureInfo;
        private AreaItem area;
        private GardeFenInkCanvas.CurrentSettingMode settingMode;
        private long sendIndex;
        private long sendTime;
        private bool isEraser;
        private double eraserImageWidth;
        private double eraserImageHeight;
        private EraseItem eraseInfo;
        private string extendsInfo;

        public PointItem()
        {
        }

        /// <summary>
        /// 判断点本身是否是擦除模式或点之间构成的笔划是否是擦除模式
        /// </summary>
        public bool IsEraseModeByTouch(double widthRatio, Size eraseSize)
        {
            //鼠标输入，不考虑擦除模式
            if (null == Tpoint)
            {
                return false;
            }

            // The check uses the caller's `widthRatio` argument, not this item's `WidthRatio`
            // field, so the two can differ.
            return Tpoint.IsEraseMode(widthRatio, eraseSize);
        }

        /// <summary>
        /// This property and the ones after it only store and return their private fields, with no
        /// checks or side effects.
        /// </summary>
        public PathGrid.SelectedBackgroundManage BackGround
        {
            get
            {
                return this.backGround;
            }
            set
            {
                this.backGround = value;
            }
        }

        public FigureItem FigureInfo
        {
            get
            {
                return this.figureInfo;
            }
            set
            {
                this.figureInfo = value;
            }
        }

        public AreaItem Area
        {
            get
            {
                return this.area;
            }
            set
            {
                this.area = value;
            }
        }

        public GardeFenInkCanvas.CurrentSettingMode SettingMode
        {
            get
            {
                return this.settingMode;
            }
            set
            {
                this.settingMode = value;
            }
        }

        public long SendIndex
        {
            get
            {
                return this.sendIndex;
            }
            set
            {
                this.sendIndex = value;
            }
        }

        public long SendTime
        {
            get
            {
                return this.sendTime;
            }
            set
            {
                this.sendTime = value;
            }
        }

        public bool IsEraser
        {
            get
            {
                return this.isEraser;
            }
            set
            {
                this.isEraser = value;
            }
        }

        public double EraserImageWidth
        {
            get
            {
                return this.eraserImageWidth;
            }
            set
            {
                this.eraserImageWidth = value;
            }
        }

        public double EraserImageHeight
        {
            get
            {
                return this.eraserImageHeight;
            }
            set
            {
                this.eraserImageHeight = value;
            }
        }

        public EraseItem EraseInfo
        {
            get
            {
                return this.eraseInfo;
            }
            set
            {
                this.eraseInfo = value;
            }
        }

        public string ExtendsInfo
        {
            get
            {
                return this.extendsInfo;
            }
            set
            {
                this.extendsInfo = value;
            }
        }

        /// <summary>
        /// Values are mixed decimal and hex and are not listed in numeric order. For example
        /// `ClearScreen` 0x10 is 16, `EraseEx` 0x40 is 64, `Area` 50 is 0x32 (just after
        /// `ChangeBackGround` 0x31) and `Extends` 80 is 0x50. Keep any renumbering consistent with
        /// every side that reads these values.
        /// </summary>
        public enum CommandAction
        {
            Erase = 0,
            Down = 1,
            Move = 2,
            Up = 3,
            Undo = 12,
            Redo = 13,
            ClearScreen = 0x10,
            AddPage = 0x20,
            DeletePage = 0x21,
            NextPage = 0x22,
            PreviousPage = 0x23,
            SelectPage = 0x24,
            FrozenWtrite = 0x25,
            EnableWtrite = 0x26,
            Figure = 0x30,
            ChangeBackGround = 0x31,
            Area = 50,
            EraseEx = 0x40,
            Extends = 80,
            // Fallback of the remote parser for an action it cannot read.
            NORMAL = -1,
            // Select leaves the remote codec as Hilight.
            Select = 4,
            Hilight = 5,
        }

        /// <summary>
        /// `Mouse` is 0, so it is the value of an unset `InputDevice` field.
        /// </summary>
        public enum InputDevice
        {
            Mouse = 0,
            Touch = 1,
            Remote = 2,
        }
    }
}
