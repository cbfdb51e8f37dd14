/*
 * Declares the protobuf-net data contracts for handwriting messages. HiPointMessage is the
 * envelope: it carries a MAC string, a command type, a header and up to six optional nested
 * payloads (base point, figure, background, multi-point erase, area item and free-text info). The
 * payloads nest further: HiPointBase can hold a HiPointTouch, HiPointEraseEx holds lists of touch
 * points and points, and HiAreaItem and HiPointFigure each carry a HiMatrix. Every class
 * implements IExtensible, so fields with tags it does not know are kept in an extension object
 * during deserialization instead of being dropped. The ProtoMember tag numbers, not the C# names,
 * fix the wire format, so they must match whatever produces or consumes these messages.
 */
namespace GardeFenParser.Protobuf
{
  using System;
  using System.ComponentModel;
  using ProtoBuf;
  using ProtoBuf.Meta;
      


  /// <summary>
  ///hi矩阵 扁平的
  ///hi Matrix,flat
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"HiMatrix")]
  public class HiMatrix : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// HiMatrix holds the six matrix components as 32-bit integers, so any fractional scale or
    /// offset has to be dropped or scaled before assignment. With DataFormat.TwosComplement each
    /// value is a plain varint, so a negative component costs ten bytes on the wire. IsRequired
    /// makes protobuf-net write the value even when it is zero.
    /// </summary>
    private int _M11;
    /// <summary>
    ///对应c#：matrix M11
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"M11", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int M11
    {
      get { return _M11; }
      set { _M11 = value; }
    }

    /// <summary>
    /// M12 is tag 2. It follows the same integer and required rules as M11.
    /// </summary>
    private int _M12;
    /// <summary>
    ///对应c#：matrix M12
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"M12", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int M12
    {
      get { return _M12; }
      set { _M12 = value; }
    }

    /// <summary>
    /// M21 is tag 3. The tag order mirrors the M11, M12, M21, M22 order in which the text codec
    /// writes matrix values.
    /// </summary>
    private int _M21;
    /// <summary>
    ///对应c#：matrix M21
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"M21", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int M21
    {
      get { return _M21; }
      set { _M21 = value; }
    }

    /// <summary>
    /// M22 is tag 4 and completes the linear part of the matrix before the two offsets.
    /// </summary>
    private int _M22;
    /// <summary>
    ///对应c#：matrix M22
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"M22", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int M22
    {
      get { return _M22; }
      set { _M22 = value; }
    }

    /// <summary>
    /// OffsetX is tag 5. Translations are whole numbers here too, so any sub-unit offset is lost in
    /// this message.
    /// </summary>
    private int _OffsetX;
    /// <summary>
    ///对应c#：matrix OffsetX
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"OffsetX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int OffsetX
    {
      get { return _OffsetX; }
      set { _OffsetX = value; }
    }
    /// <summary>
    /// OffsetY is tag 6, the last tag in use. A new member needs an unused tag number, because
    /// reusing one would make older readers misread the field.
    /// </summary>
    private int _OffsetY;


    /// <summary>
    ///对应c#：matrix OffsetY
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"OffsetY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int OffsetY
    {
      get { return _OffsetY; }
      set { _OffsetY = value; }
    }










    /// <summary>
    /// Holds the unknown fields captured while deserializing. It stays null until protobuf-net asks
    /// for it with createIfMissing set.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Lets protobuf-net reach the extension store through the shared Extensible helper, which
    /// creates it lazily and stores it back into the field through the ref.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  /// <summary>
  ///涂抹点模型
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"HiAreaItem")]
  public class HiAreaItem : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Operate is sent as the numeric value of the HiAreaOperate enum, so renumbering that enum's
    /// members changes what the other side decodes.
    /// </summary>
    private HiAreaOperate _Operate;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Operate", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public HiAreaOperate Operate
    {
      get { return _Operate; }
      set { _Operate = value; }
    }
    /// <summary>
    /// Point1 to Point5 are nested messages, each written length-prefixed under its own tag. They
    /// are five separate fields rather than a repeated list, so the message always describes
    /// exactly five points.
    /// </summary>
    private HiPointEx _Point1;

    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"Point1", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiPointEx Point1
    {
      get { return _Point1; }
      set { _Point1 = value; }
    }



    /// <summary>
    /// Point2 is tag 3, the second of the five fixed point slots.
    /// </summary>
    private HiPointEx _Point2;

    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"Point2", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiPointEx Point2
    {
      get { return _Point2; }
      set { _Point2 = value; }
    }



    /// <summary>
    /// Point3 is tag 4 and follows the same nested-message format.
    /// </summary>
    private HiPointEx _Point3;

    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"Point3", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiPointEx Point3
    {
      get { return _Point3; }
      set { _Point3 = value; }
    }



    /// <summary>
    /// Point4 is tag 5.
    /// </summary>
    private HiPointEx _Point4;

    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"Point4", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiPointEx Point4
    {
      get { return _Point4; }
      set { _Point4 = value; }
    }



    /// <summary>
    /// Point5 is tag 6, the last point before the matrix.
    /// </summary>
    private HiPointEx _Point5;

    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"Point5", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiPointEx Point5
    {
      get { return _Point5; }
      set { _Point5 = value; }
    }



    /// <summary>
    /// Matrix reuses the integer HiMatrix layout, the same type that HiPointFigure carries at its
    /// tag 5.
    /// </summary>
    private HiMatrix _Matrix;

    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"Matrix", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiMatrix Matrix
    {
      get { return _Matrix; }
      set { _Matrix = value; }
    }
    /// <summary>
    /// Extension store for unknown fields, kept the same way as in HiMatrix.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  /// <summary>
  ///手写软件消息 
  ///来自 gardeFenInkCanvs
  ///
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"HiPointTouch")]
  public class HiPointTouch : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// SizeWidth and SizeHeight come before the point as tags 1 and 2. Both are signed varints that
    /// are written even when zero.
    /// </summary>
    private int _SizeWidth;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"SizeWidth", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int SizeWidth
    {
      get { return _SizeWidth; }
      set { _SizeWidth = value; }
    }


    /// <summary>
    /// SizeHeight pairs with SizeWidth. Nothing in this class checks that either value is positive.
    /// </summary>
    private int _SizeHeight;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"SizeHeight", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int SizeHeight
    {
      get { return _SizeHeight; }
      set { _SizeHeight = value; }
    }
    /// <summary>
    /// The touch location itself is a nested HiPointEx message under tag 3.
    /// </summary>
    private HiPointEx _Point;


    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"Point", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiPointEx Point
    {
      get { return _Point; }
      set { _Point = value; }
    }
    /// <summary>
    /// Extension store for unknown fields on a touch point.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  /// <summary>
  ///手写软件消息 
  ///来自 gardeFenInkCanvs
  ///
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"HiPointBase")]
  public class HiPointBase : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// HiPointBase groups one point with its drawing settings: widths, a mode, erase and pen flags,
    /// and a page index. Every member except TouchPoint is marked required, so each is written even
    /// at its default value.
    /// </summary>
    private int _DrawWidth;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"DrawWidth", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int DrawWidth
    {
      get { return _DrawWidth; }
      set { _DrawWidth = value; }
    }

    /// <summary>
    /// WidthRatio is a plain int, so any ratio it stands for must be expressed in whole units.
    /// </summary>
    private int _WidthRatio;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"WidthRatio", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int WidthRatio
    {
      get { return _WidthRatio; }
      set { _WidthRatio = value; }
    }
    /// <summary>
    /// The point is a nested HiPointEx message under tag 3, placed between the width fields and the
    /// mode.
    /// </summary>
    private HiPointEx _Point;


    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"Point", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiPointEx Point
    {
      get { return _Point; }
      set { _Point = value; }
    }

    /// <summary>
    /// SettingMode is a raw int with no enum mapping here, so valid values are decided entirely by
    /// the code that builds and reads the message.
    /// </summary>
    private int _SettingMode;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"SettingMode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int SettingMode
    {
      get { return _SettingMode; }
      set { _SettingMode = value; }
    }

    /// <summary>
    /// Bools use the default format, a varint of 0 or 1.
    /// </summary>
    private bool _IsErase;
    /// <summary>
    ///对应c#：bool
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"IsErase", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool IsErase
    {
      get { return _IsErase; }
      set { _IsErase = value; }
    }

    /// <summary>
    /// PageIndex is a signed varint. A negative index still round-trips but takes ten bytes.
    /// </summary>
    private int _PageIndex;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"PageIndex", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int PageIndex
    {
      get { return _PageIndex; }
      set { _PageIndex = value; }
    }

    /// <summary>
    /// IsPenFront is tag 7, the last required member of the base message.
    /// </summary>
    private bool _IsPenFront;
    /// <summary>
    ///对应c#：bool
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"IsPenFront", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool IsPenFront
    {
      get { return _IsPenFront; }
      set { _IsPenFront = value; }
    }
    /// <summary>
    /// TouchPoint is the only optional member here. It starts as null, and with DefaultValue(null)
    /// it is left out of the output when unset, so a reader gets null back whenever the sender did
    /// not fill it.
    /// </summary>
    private HiPointTouch _TouchPoint = null;
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"TouchPoint", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public HiPointTouch TouchPoint
    {
      get { return _TouchPoint; }
      set { _TouchPoint = value; }
    }
    /// <summary>
    /// Extension store for unknown fields on the base message.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  /// <summary>
  ///手写软件消息 
  ///来自 gardeFenInkCanvs
  ///
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"HiPointFigure")]
  public class HiPointFigure : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// FigureOperate and FigureType are plain ints, unlike the typed enums in HiAreaItem and
    /// HiPointMessage, so no enum conversion happens on this side.
    /// </summary>
    private int _FigureOperate;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"FigureOperate", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int FigureOperate
    {
      get { return _FigureOperate; }
      set { _FigureOperate = value; }
    }


    /// <summary>
    /// FigureType is tag 2 and holds the shape kind as a bare number.
    /// </summary>
    private int _FigureType;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"FigureType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int FigureType
    {
      get { return _FigureType; }
      set { _FigureType = value; }
    }


    /// <summary>
    /// PenWidth is tag 3, also a bare int with no enum mapping.
    /// </summary>
    private int _PenWidth;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"PenWidth", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int PenWidth
    {
      get { return _PenWidth; }
      set { _PenWidth = value; }
    }


    /// <summary>
    /// Name is a required string, which protobuf writes as length-prefixed UTF-8.
    /// </summary>
    private string _Name;
    /// <summary>
    ///对应c#：string
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }
    /// <summary>
    /// Both the member and its contract name are lowercase "matrix". Only tag 5 identifies it on
    /// the wire; the name matters only for schema output.
    /// </summary>
    private HiMatrix _matrix;


    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"matrix", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiMatrix matrix
    {
      get { return _matrix; }
      set { _matrix = value; }
    }
    /// <summary>
    /// Extension store for unknown fields on a figure.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  /// <summary>
  ///手写软件消息 
  ///来自 gardeFenInkCanvs
  ///
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"HiPointBackGroung")]
  public class HiPointBackGroung : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// A single-field payload that carries the background value as an int under tag 1.
    /// </summary>
    private int _BackGround;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"BackGround", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int BackGround
    {
      get { return _BackGround; }
      set { _BackGround = value; }
    }
    /// <summary>
    /// Extension store for unknown fields on the background payload.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  /// <summary>
  ///手写软件消息 
  ///来自 gardeFenInkCanvs
  ///
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"HiPointEraseEx")]
  public class HiPointEraseEx : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// EraseWidth and EraseHeight are required ints written before the two lists.
    /// </summary>
    private int _EraseWidth;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"EraseWidth", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int EraseWidth
    {
      get { return _EraseWidth; }
      set { _EraseWidth = value; }
    }

    /// <summary>
    /// EraseHeight is tag 2. Both sizes are signed varints.
    /// </summary>
    private int _EraseHeight;
    /// <summary>
    ///对应c#：int
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"EraseHeight", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int EraseHeight
    {
      get { return _EraseHeight; }
      set { _EraseHeight = value; }
    }
    /// <summary>
    /// Repeated fields are readonly lists with getters only. protobuf-net fills them by adding to
    /// the existing instance, so they are never null, and an empty list writes nothing.
    /// </summary>
    private readonly System.Collections.Generic.List<HiPointTouch> _TouchPoints = new System.Collections.Generic.List<HiPointTouch>();

    [global::ProtoBuf.ProtoMember(3, Name=@"TouchPoints", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public System.Collections.Generic.List<HiPointTouch> TouchPoints
    {
      get { return _TouchPoints; }
    }

    /// <summary>
    /// Points is repeated the same way. Nothing here links a touch point to a point at the same
    /// index, so the two lists can differ in length.
    /// </summary>
    private readonly System.Collections.Generic.List<HiPointEx> _Points = new System.Collections.Generic.List<HiPointEx>();

    [global::ProtoBuf.ProtoMember(4, Name=@"Points", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public System.Collections.Generic.List<HiPointEx> Points
    {
      get { return _Points; }
    }
    /// <summary>
    /// Extension store for unknown fields on the erase payload.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  /// <summary>
  ///手写软件消息 
  ///来自 gardeFenInkCanvs
  ///
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"ExtendsInfo")]
  public class ExtendsInfo : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Info is the only field, a required free-text string.
    /// </summary>
    private string _Info;
    /// <summary>
    ///对应c#：string
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Info", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string Info
    {
      get { return _Info; }
      set { _Info = value; }
    }
    /// <summary>
    /// Extension store for unknown fields on the info payload.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  /// <summary>
  ///手写软件消息 
  ///来自 gardeFenInkCanvs
  ///
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"HiPointMessage")]
  public class HiPointMessage : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// MAC is tag 1 of the envelope, written as a length-prefixed string.
    /// </summary>
    private string _MAC;
    /// <summary>
    ///对应c#：string
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"MAC", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string MAC
    {
      get { return _MAC; }
      set { _MAC = value; }
    }

    /// <summary>
    /// CmdType is sent as its enum number. Nothing in this class ties its value to which optional
    /// payload below is set.
    /// </summary>
    private PointCmdType _CmdType;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"CmdType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public PointCmdType CmdType
    {
      get { return _CmdType; }
      set { _CmdType = value; }
    }
    /// <summary>
    /// Header is a required nested message under tag 3.
    /// </summary>
    private HiPointHeader _Header;


    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"Header", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public HiPointHeader Header
    {
      get { return _Header; }
      set { _Header = value; }
    }
    /// <summary>
    /// BaseMsg through ExtendsInfoMsg (tags 4 to 9) are optional and null by default. Any number of
    /// them can be set at once, and each null one is left out of the output.
    /// </summary>
    private HiPointBase _BaseMsg = null;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"BaseMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public HiPointBase BaseMsg
    {
      get { return _BaseMsg; }
      set { _BaseMsg = value; }
    }
    /// <summary>
    /// FingureMsg carries a HiPointFigure under tag 5. Its spelling is also its contract name.
    /// </summary>
    private HiPointFigure _FingureMsg = null;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"FingureMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public HiPointFigure FingureMsg
    {
      get { return _FingureMsg; }
      set { _FingureMsg = value; }
    }
    /// <summary>
    /// BackGroundMsg holds the HiPointBackGroung payload under tag 6.
    /// </summary>
    private HiPointBackGroung _BackGroundMsg = null;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"BackGroundMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public HiPointBackGroung BackGroundMsg
    {
      get { return _BackGroundMsg; }
      set { _BackGroundMsg = value; }
    }
    /// <summary>
    /// EraseExMsg holds the multi-point erase payload and its two lists.
    /// </summary>
    private HiPointEraseEx _EraseExMsg = null;
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"EraseExMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public HiPointEraseEx EraseExMsg
    {
      get { return _EraseExMsg; }
      set { _EraseExMsg = value; }
    }
    /// <summary>
    /// AreaItemMsg carries a HiAreaItem with its five points and its matrix.
    /// </summary>
    private HiAreaItem _AreaItemMsg = null;
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"AreaItemMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public HiAreaItem AreaItemMsg
    {
      get { return _AreaItemMsg; }
      set { _AreaItemMsg = value; }
    }
    /// <summary>
    /// ExtendsInfoMsg is tag 9, the highest tag in use on the envelope.
    /// </summary>
    private ExtendsInfo _ExtendsInfoMsg = null;
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"ExtendsInfoMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public ExtendsInfo ExtendsInfoMsg
    {
      get { return _ExtendsInfoMsg; }
      set { _ExtendsInfoMsg = value; }
    }
    /// <summary>
    /// Fields with tags this envelope does not declare are kept here instead of being discarded.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Called by protobuf-net. It creates the extension store only when createIfMissing is true.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
