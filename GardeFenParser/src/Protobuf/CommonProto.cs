#pragma warning disable 1591

namespace GardeFenParser.Protobuf {
  [global::ProtoBuf.ProtoContract(Name=@"PointCmdType")]
  public enum PointCmdType
  {
    
    [global::ProtoBuf.ProtoEnum(Name=@"Base", Value=0)]
    Base = 0,
    [global::ProtoBuf.ProtoEnum(Name=@"BackGround", Value=1)]
    BackGround = 1,
    [global::ProtoBuf.ProtoEnum(Name=@"Figure", Value=2)]
    Figure = 2,
    [global::ProtoBuf.ProtoEnum(Name=@"Area", Value=3)]
    Area = 3,
    [global::ProtoBuf.ProtoEnum(Name=@"EraseEx", Value=4)]
    EraseEx = 4,
    /// <summary>
    /// Extends sits at 16, not 5; the declared wire value, not the member's position, is what gets
    /// serialized.
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name=@"Extends", Value=16)]
    Extends = 16
  }
  
  [global::ProtoBuf.ProtoContract(Name=@"HiAreaOperate")]
  public enum HiAreaOperate
  {
    
    [global::ProtoBuf.ProtoEnum(Name=@"Remove", Value=0)]
    Remove = 0,
    [global::ProtoBuf.ProtoEnum(Name=@"Move", Value=1)]
    Move = 1
  }

}

#pragma warning restore 1591
