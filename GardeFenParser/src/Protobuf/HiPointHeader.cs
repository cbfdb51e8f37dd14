/*
 * Protobuf contract for the header carried by every point message. Device kind and id, command
 * action and color index are required. Send index and send time are optional longs used for the
 * delay and loss checks. RemoteBuilder fills the header from a PointItem, and RemoteParser reads
 * it back.
 */
namespace GardeFenParser.Protobuf
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "HiPointHeader")]
    public class HiPointHeader : ProtoBuf.IExtensible
    {
        private int _Device;
        private int _DeviceId;
        private int _CmdAction;
        private int _Color;
        /// <summary>
        /// Starting at 0 matches the DefaultValue attributes below. An unset field therefore reads
        /// as 0 whether or not it was sent.
        /// </summary>
        private long _SendIndex = 0;
        private long _SendTime = 0;
        private ProtoBuf.IExtension extensionObject;

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "Device", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int Device
        {
            get { return _Device; }
            set { _Device = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = "DeviceId", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int DeviceId
        {
            get { return _DeviceId; }
            set { _DeviceId = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = "CmdAction", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int CmdAction
        {
            get { return _CmdAction; }
            set { _CmdAction = value; }
        }

        /// <summary>
        /// Carries the index from PointItemColor.GetColorIndex rather than a color value.
        /// RemoteParser maps it back with GetColor.
        /// </summary>
        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = "Color", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        /// <summary>
        /// Optional with a default of 0. A sender that never sets it and one that sends 0 look the
        /// same to the reader.
        /// </summary>
        [ProtoBuf.ProtoMember(5, IsRequired = false, Name = "SendIndex", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(0L)]
        public long SendIndex
        {
            get { return _SendIndex; }
            set { _SendIndex = value; }
        }

        /// <summary>
        /// Millisecond time taken on the sending side. RemoteParser passes it to the delay check
        /// only for messages that carry the local MAC.
        /// </summary>
        [ProtoBuf.ProtoMember(6, IsRequired = false, Name = "SendTime", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(0L)]
        public long SendTime
        {
            get { return _SendTime; }
            set { _SendTime = value; }
        }

        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
