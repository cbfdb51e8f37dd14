/*
 * Protobuf contract for a point with required integer X and Y. RemoteBuilder stores coordinates
 * multiplied by 1000, and RemoteParser divides them back.
 */
namespace GardeFenParser.Protobuf
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "HiPointEx")]
    public class HiPointEx : ProtoBuf.IExtensible
    {
        private int _X;
        private int _Y;
        private ProtoBuf.IExtension extensionObject;

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "X", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int X
        {
            get { return _X; }
            set { _X = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = "Y", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        /// <summary>
        /// Lets protobuf-net keep fields it does not recognise in extensionObject. Unknown fields
        /// therefore survive when the object is serialised again.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
