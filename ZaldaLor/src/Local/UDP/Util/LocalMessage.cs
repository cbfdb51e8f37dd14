/*
 * JsonMessage has the same serialized shape as LocalMessage, but it is public and its fields start
 * at empty strings, zero and a fresh MessageDetail. MessageDetail carries a member and whiteboard
 * name plus a left, top, width and height rectangle. Each class's print method sends its non-blank
 * text fields to the trace log. JsonMessage.printMsg goes on to MessageDetail.printMessageDetail
 * for the nested part.
 */
using System;
using System.Runtime.Serialization;
using Common;

namespace ZaldaLor.Local.UDP.Util
{
    [DataContract()]
    public class JsonMessage
    {
        #region _MEMBER_VARIABLE_
        /// <summary>
        /// These initializers run for new JsonMessage(). DataContract deserialization does not call
        /// constructors, so members missing from the input stay null or 0 there.
        /// </summary>
        private int mSequence = 0;
        private string mStatus = String.Empty;
        private string mSourceApp = String.Empty;
        private int mCommandType = 0;
        private string mCommandTypeStr = String.Empty;
        /// <summary>
        /// printMsg calls through this field without a null check, so detailMessage must hold an
        /// object whenever printMsg runs.
        /// </summary>
        private MessageDetail mDetailMessage = new MessageDetail();
        #endregion

        #region _INTERFACE_
        [DataMember()]
        public int sequence
        {
            get { return mSequence; }
            set { mSequence = value; }
        }
        [DataMember()]
        public string status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }
        [DataMember()]
        public string sourceApp
        {
            get { return mSourceApp; }
            set { mSourceApp = value; }
        }
        [DataMember()]
        public int commandType
        {
            get { return mCommandType; }
            set { mCommandType = value; }
        }
        [DataMember()]
        public string commandTypeStr
        {
            get { return mCommandTypeStr; }
            set { mCommandTypeStr = value; }
        }
        [DataMember()]
        public MessageDetail detailMessage
        {
            get { return mDetailMessage; }
            set { mDetailMessage = value; }
        }
        #endregion

        #region _MEMBER_FUNCTION_
        public void printMsg()
        {
            GlobalConst.SAGER_REC_LOG("Sequence: " + sequence.ToString(), GlobalConst.DebugLevelType.Trace);
            if (!String.IsNullOrWhiteSpace(status))
                GlobalConst.SAGER_REC_LOG("Status: " + status, GlobalConst.DebugLevelType.Trace);
            if (!String.IsNullOrWhiteSpace(sourceApp))
                GlobalConst.SAGER_REC_LOG("SourceApp: " + sourceApp, GlobalConst.DebugLevelType.Trace);
            GlobalConst.SAGER_REC_LOG("CommandType: " + commandType.ToString(), GlobalConst.DebugLevelType.Trace);
            GlobalConst.SAGER_REC_LOG("CommandTypeStr: " + commandTypeStr, GlobalConst.DebugLevelType.Trace);
            mDetailMessage.printMessageDetail();
        }
        #endregion
    }

    /// <summary>
    /// Nested detail of a message: who and which whiteboard, plus an integer rectangle.
    /// </summary>
    [DataContract()]
    public class MessageDetail
    {
        #region _MEMBER_VARIABLE_
        private string mMember = String.Empty ;
        private string mWhiteboard = String.Empty;
        private int mLeft = 0;
        private int mTop = 0;
        private int mWidth = 0;
        /// <summary>
        /// Backs the height property, so the serialized key is "height".
        /// </summary>
        private int mHigh = 0;
        #endregion 

        #region _INTERFACE_
        [DataMember()]
        public string member
        {
            get { return mMember; }
            set { mMember = value; }
        }
        [DataMember()]
        public string whiteboard
        {
            get { return mWhiteboard; }
            set { mWhiteboard = value; }
        }
        [DataMember()]
        public int left
        {
            get { return mLeft; }
            set { mLeft = value; }
        }
        [DataMember()]
        public int top
        {
            get { return mTop; }
            set { mTop = value; }
        }
        [DataMember()]
        public int width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }
        [DataMember()]
        public int height
        {
            get { return mHigh; }
            set { mHigh = value; }
        }
        #endregion
        #region _MEMBER_FUNCTION_
        /// <summary>
        /// Only member and whiteboard are logged, each skipped when null or blank. The rectangle is
        /// never printed.
        /// </summary>
        public void printMessageDetail()
        {
            if(!String.IsNullOrWhiteSpace(member))
            {
                GlobalConst.SAGER_REC_LOG("Member: " + mMember, GlobalConst.DebugLevelType.Trace);
            }
            if (!String.IsNullOrWhiteSpace(whiteboard))
            {
                GlobalConst.SAGER_REC_LOG("Whiteboard: " + mWhiteboard, GlobalConst.DebugLevelType.Trace);
            }
        }
        #endregion
    }
}
