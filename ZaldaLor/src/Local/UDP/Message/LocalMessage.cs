/*
 * Data contract for a local UDP message: sequence, status, source app, numeric and named command
 * type, and a detail object. printMsg writes the set fields to the trace log. No field has an
 * initializer, so strings and detail start null and numbers start at 0 until assigned or
 * deserialized.
 */
using System;
using System.Runtime.Serialization;
using ZaldaLor.Local.UDP.Util;
using Common;

namespace ZaldaLor.Local.UDP.Message
{
    /// <summary>
    /// Only members marked DataMember are serialized, under their property names, which are
    /// lower-case here.
    /// </summary>
    [DataContract()]
    internal class LocalMessage
    {
        #region _MEMBER_VARIABLE_
        private int mSequence;
        private string mStatus;
        private string mSourceApp;
        private int mCommandType;
        private string mCommandTypeStr;
        private MessageDetail mDetailMessage;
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
        /// <summary>
        /// Status and source app are skipped when null or blank. Sequence, command type and command
        /// name are always logged, even when the name is null.
        /// </summary>
        public void printMsg()
        {
            GlobalConst.SAGER_REC_LOG("Sequence: " + sequence.ToString(), GlobalConst.DebugLevelType.Trace);
            if (!String.IsNullOrWhiteSpace(status))
                GlobalConst.SAGER_REC_LOG("Status: " + status, GlobalConst.DebugLevelType.Trace);
            if (!String.IsNullOrWhiteSpace(sourceApp))
                GlobalConst.SAGER_REC_LOG("SourceApp: " + sourceApp, GlobalConst.DebugLevelType.Trace);
            GlobalConst.SAGER_REC_LOG("CommandType: " + commandType.ToString(), GlobalConst.DebugLevelType.Trace);
            GlobalConst.SAGER_REC_LOG("CommandTypeStr: " + commandTypeStr, GlobalConst.DebugLevelType.Trace);
            // detailMessage is null when it was never set, because this class
            // gives it no default.
            if (detailMessage != null)
                detailMessage.printMessageDetail();
        }
        #endregion
    }
}
