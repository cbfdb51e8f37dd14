/*
 * Recognizes local UDP commands by keyword and builds their JSON acknowledgements. parse_msg
 * lowercases the text and tests keywords in a fixed order; the first substring found decides the
 * type, and OTHER means none matched. Each *_RET property fills the same reply shape with a
 * command code used as both sequence and commandType, plus the keyword as commandTypeStr. Older
 * replies use MSG_TEMPLATE and the menu replies use Generate_RET.
 */
using System;
using System.Linq;
using Common;

namespace ZaldaLor.Local.UDP.Util
{
    public class UdpMsg
    {
        public const string MEETING_EXIT = "meetingexit";
        public const string APPLY_FOR_HOST = "applyforhost";
        public const string GIVE_UP_HOST = "giveuphost";
        public const string SET_HOST = "sethost";
        public const string SET_WRITE_ABLE = "setWritable";
        public const string SET_NOT_WRITE_ABLE = "setNotWritable";
        public const string MOVE_MENU = "moveMenu";
        public const string HIDDEN_MENU = "hiddenMenu";
        public const string SHOW_MENU = "showMenu";
        /// <summary>
        /// Doubled braces are literal braces for String.Format. {0} fills both sequence and
        /// commandType, and {1} fills commandTypeStr. For example, MEETING_EXIST_RET gives {
        /// "sequence": 10012, "status": "received","commandType": 10012, "commandTypeStr":
        /// "meetingexit", "detailMessage": ""}.
        /// </summary>
        public const string MSG_TEMPLATE = 
            "{{ \"sequence\": {0}, \"status\": \"received\",\"commandType\": {0}, \"commandTypeStr\": \"{1}\", \"detailMessage\": \"\"}}"
            ;

        public static MSGTYPE parse_msg(string msg)
        {
            // Lowercasing makes matching case-insensitive. Mixed-case keywords are lowercased at
            // each test; the first four are already lowercase. A null msg throws here.
            msg = msg.ToLower();
            MSGTYPE type;
            // The order decides ties: text holding both "meetingexit" and "sethost" is typed
            // MEETINGEXIT.
            if (msg.Contains(MEETING_EXIT))
                type = MSGTYPE.MEETINGEXIT;
            else if (msg.Contains(APPLY_FOR_HOST))
                type = MSGTYPE.APPLYFORHOST;
            else if (msg.Contains(GIVE_UP_HOST))
                type = MSGTYPE.GIVEUPHOST;
            else if (msg.Contains(SET_HOST))
                type = MSGTYPE.SETHOST;
            else if (msg.Contains(SET_WRITE_ABLE.ToLower()))
                type = MSGTYPE.SETWRITABLE;
            else if (msg.Contains(SET_NOT_WRITE_ABLE.ToLower()))
                type = MSGTYPE.SETNOTWRITABLE;
            else if (msg.Contains(MOVE_MENU.ToLower()))
                type = MSGTYPE.MOVEMENU;
            else if (msg.Contains(HIDDEN_MENU.ToLower()))
                type = MSGTYPE.HIDDENMENU;
            else if (msg.Contains(SHOW_MENU.ToLower()))
                type = MSGTYPE.SHOWMENU;
            else
                type=MSGTYPE.OTHER;
            GlobalConst.LogDebug(type.ToString());
            return type;
        }

        //返回会议是否存在协议生成
        public static string MEETING_EXIST_RET 
        {
            get
            {
                return String.Format(MSG_TEMPLATE,10012, MEETING_EXIT);
            }
        }

        //应答申请权限消息生成
        public static string APPLEY_FOR_HOST_RET
        {
            get { return String.Format(MSG_TEMPLATE, 10013, APPLY_FOR_HOST); }
        }

        //放弃权限消息生成
        public static string GIVE_UP_SHOT_RET
        {
            get { return String.Format(MSG_TEMPLATE, 10013, GIVE_UP_HOST); }
        }

        //用于P端设置消息生成
        public static string SET_BACKGROUND_RET
        {
            get { return String.Format(MSG_TEMPLATE, 10060, "setbackground"); }
        }

        //设置主机权限消息生成
        public static string SET_HOST_RET
        {
            get { return String.Format(MSG_TEMPLATE, 10061, SET_HOST); }
        }

        //设置批注标志生成
        public static string SET_WRITABLE_RET
        {
            get { return String.Format(MSG_TEMPLATE, 10062, SET_WRITE_ABLE); }
        }

        //设置取消批注标志生成
        public static string SET_NOT_WARITE_ABLE_RET
        {
            get { return String.Format(MSG_TEMPLATE, 10063, SET_NOT_WRITE_ABLE); }
        }
        public static string MOVE_MENU_RET
        {
            get { return Generate_RET(10070, MOVE_MENU); }
        }
        public static string HIDDEN_MENU_RET
        {
            get { return Generate_RET(10071, HIDDEN_MENU); }
        }
        public static string SHOW_MENU_RET
        {
            get { return Generate_RET(10072, SHOW_MENU); }
        }
        /// <summary>
        /// Builds the same reply shape as MSG_TEMPLATE by concatenation. The value named port fills
        /// sequence and commandType; for MOVE_MENU_RET both are 10070. The only difference from
        /// MSG_TEMPLATE is whitespace.
        /// </summary>
        private static string Generate_RET(UInt16 port, string name)
        {
            string s_port = port.ToString();
            return "{ \"sequence\": " + s_port + ", \"status\": \"received\",\"commandType\": " +s_port
                +",\"commandTypeStr\": \"" + name + "\", \"detailMessage\": \"\"}";
        }
        /// <summary>
        /// OTHER is what parse_msg returns when no keyword is found.
        /// </summary>
        public enum MSGTYPE
        {
            MEETINGEXIT,
            APPLYFORHOST,
            GIVEUPHOST,
            SETHOST,
            SETWRITABLE,
            SETNOTWRITABLE,
            MOVEMENU,
            HIDDENMENU,
            SHOWMENU,
            OTHER
        };
    }
}
