/*
 * Exposes configuration settings as static read-only properties, each reading one key through
 * ConfigProxy.GetValue, most with a default for when the key is absent. Each getter, apart from
 * IsWriteRemoteMesageLog, which goes through WriteMQTTMessage, first calls PreLoad. PreLoad
 * installs a load callback on ConfigProxy if none is set, then calls ConfigProxy.CheckFile.
 * IsChief and IsWriteAble are handled differently: they are cached in static fields that the load
 * callback refreshes from config, and their setters change only the cached value, not the stored
 * configuration.
 */
using JalteLor;
using ZalvaLor;
using Common;

namespace JalteLor.Util
{
    class ConfigUtil
    {
        /// <summary>
        /// Cached values that the LoadAction installed by PreLoad fills in; until it runs, they
        /// keep these initial values, false and true.
        /// </summary>
        private static bool isChief = false;
        private static bool isWriteAble = true;
        private const string WRITE_ABLE = "isWritable";

        private const string MQTT_IP = "mqttIp";

        private const string MQTT_PORT = "mqttPort";

        private const string WRITE_MQTT_MESSAGE = "writeMQTTMessage";

        private const string IS_CHIEF = "isChief";

        private const string USING_REDO_UNDO = "usingRedoUndo";

        //默认连接端口
        private const short MQTT_DEFAULT_PORT = 1883;

        /// <summary>
        /// Level 0 of writeMQTTMessage and the default for that key. Combined with the 2-or-3 test
        /// in IsWriteRemoteMesageLog, logging is off unless the key is configured.
        /// </summary>
        private const int NOT_WRITE_MQTT_MESSAGE = 0;


        public static bool IsUsingTouchErase
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(IS_USING_TOUCH_ERASE, false);
            }
        }

        //是否在按下的时候添加的点
        public static bool IsAddPointInDown
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(IS_ADD_POINT_IN_DOWN, true);
            }
        }

        public static int EraseActiveWidth
        {
            get
            {
                PreLoad();
                // Defaults are cast to short, so the value is read as a short and widened to int.
                // Width defaults to 50 and height, below, to 8.
                return ConfigProxy.GetValue(ERASE_ACTIVE_WIDTH, (short)50);
            }
        }

        public static bool IsUsingProtobuf
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(IS_USING_PROTOBUF, false);
            }
        }

        public static int EraseActiveHeight
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(ERASE_ACTIVE_HEIGHT, (short)8);
            }
        }


        public static bool IsDemo
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(IS_DEMO, false);
            }
        }

        //曲线几何级数，数字越大，画的越僵硬
        public static int FrequencyOfDraw
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(FREQUENCY_OF_DRAW, (short)10);
            }
        }

        public static string MqttIP
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(MQTT_IP);
            }
        }

        /// <summary>
        /// 是否使用区域擦除
        /// </summary>
        public static bool UsingAreaSelect
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(USING_AREA_SELECT, false);
            }
        }

        /// <summary>
        /// 是否使用撤销重做
        /// </summary>
        public static bool UsingRedoUndo
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(USING_REDO_UNDO, false);
            }
        }

        public static short MqttPort
        {
            get
            {
                PreLoad();
                // Falls back to MQTT_DEFAULT_PORT, 1883, when no port is configured.
                return ConfigProxy.GetValue(MQTT_PORT, MQTT_DEFAULT_PORT);
            }
        }

        public static bool IsWriteRemoteMesageLog
        {
            get
            {
                // Logging counts as on only for levels 2 and 3: a value of 3 gives true, 1 gives
                // false. The getter can read WriteMQTTMessage twice, so PreLoad may run twice.
                return (WriteMQTTMessage == 2 || WriteMQTTMessage == 3);
            }
        }

        public static int WriteMQTTMessage
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(WRITE_MQTT_MESSAGE, (short)NOT_WRITE_MQTT_MESSAGE);
            }
        }

        public static bool IsWriteAble
        {
            get
            {
                PreLoad();
                // Returns the cached field, not a fresh config read. A value set through the
                // setter stands until ConfigProxy runs the load callback, which overwrites it with
                // the stored isWritable value.
                return isWriteAble;
            }
            set
            {
                isWriteAble = value;
            }
        }

        public static bool IsChief
        {
            get
            {
                PreLoad();
                // Cached the same way as IsWriteAble; the load callback refreshes it from isChief,
                // with default false.
                return isChief;
            }
            set
            {
                isChief = value;
            }
        }

        //------------------------------------------------------------------------------------------------
        /// <summary>
        /// 是否鼠标书写（不是就是触摸书写）
        /// </summary>
        private const string USING_MOUSE_WRITE = "UsingMouseWrite";
        private const string USING_AREA_SELECT = "UsingAreaSelect";

        //是否忽略长线条
        private const string IGNORE_LONG_STROKE = "IgnoreLongStroke";
        //默认底图配置项
        private const string DEFAULT_BACKGROUND = "DefaultBackground";
        //是否记录白板的默认底图改变事件
        private const string IS_SAVE_DEFAULT_BACKGROUND = "IsSaveDefaultBackground";
        //启动JalteLor.exe的父进程名称
        private const string PARENT_PROCESS_NAME = "ParentProcessName";
        //是否是演示模式
        private const string IS_DEMO = "IsDemo";
        //曲线几何级数，数字越大，画的越僵硬
        private const string FREQUENCY_OF_DRAW = "FrequencyOfDraw";
        //擦除激活区的宽度
        private const string ERASE_ACTIVE_WIDTH = "EraserActiveWidth";
        //擦除激活区的高度
        private const string ERASE_ACTIVE_HEIGHT = "EraserActiveHeight";
        //是否使用Protobuf
        private const string IS_USING_PROTOBUF = "IsUsingProtobuf";

        private const string IS_ADD_POINT_IN_DOWN = "IsAddPointInDown";

        private const string IS_USING_TOUCH_ERASE = "IsUsingTouchErase";

        public static bool UsingMouseWrite
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(USING_MOUSE_WRITE, true);
            }
        }

        public static bool IgnoreLongStroke
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(IGNORE_LONG_STROKE, false);
            }
        }

        public static string DefaultBackground
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(DEFAULT_BACKGROUND);
            }
        }

        public static bool IsSaveDefaultBackground
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(IS_SAVE_DEFAULT_BACKGROUND, false);
            }
        }


        //启动白板的父进程
        public static string ParentProcessName
        {
            get
            {
                PreLoad();
                return ConfigProxy.GetValue(PARENT_PROCESS_NAME);
            }
        }

        private static void PreLoad()
        {
            // The callback is installed only if ConfigProxy has none. If another LoadAction was
            // assigned first, this class does not refresh isChief and isWriteAble.
            if (null == ConfigProxy.LoadAction)
            {
                ConfigProxy.LoadAction = () =>
                {
                    // Both reads use the same defaults as the field initializers, so a config file
                    // without these keys leaves them at false and true.
                    isChief = ConfigProxy.GetValue(ConfigUtil.IS_CHIEF, false);

                    isWriteAble = ConfigProxy.GetValue(ConfigUtil.WRITE_ABLE, true);
                };
            }

            //检查文件是否存在
            ConfigProxy.CheckFile();
        }
    }
}
