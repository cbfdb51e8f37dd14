using System.Runtime.Serialization;

namespace ZaldaLor.Interface
{
    /// <summary>
    /// A whiteboard group of the course service, as its JSON answers carry it; code is the course id.
    /// </summary>
    [DataContract]
    class GroupInfo
    {
        [DataMember]
        public string code;
        [DataMember]
        public string name;
        /// <summary>
        /// Ids of the users who joined, separated by commas.
        /// </summary>
        [DataMember]
        public string userIdList;
        [DataMember]
        public string chiefUserId;
    }
}
