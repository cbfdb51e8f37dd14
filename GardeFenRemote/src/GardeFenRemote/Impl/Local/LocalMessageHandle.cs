/*
 * Extracts replay data from a text log. ReadCommands collects the text after "HS_ERROR send:" on
 * each line as a UTF-8 encoded payload. ReadCommandsEx wraps those payloads with a fixed 15 ms
 * delay, then appends the payloads after "HS_ERROR receive:" with delays derived from the
 * timestamp at the start of each line. Both return null when the file does not exist and an empty
 * list when no line matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Common;

namespace GardeFenRemote.Impl.Local
{
    public class LocalMessageHandle
    {
        /// <summary>
        /// Length of a timestamp in the form yyyy-MM-dd HH:mm:ss,fff, which is 23 characters;
        /// receive lines are expected to start with one.
        /// </summary>
        private static int DEMO_TIME_STR_LEN = "2020-01-04 13:34:11,288".Length;
        private const string KEY_WORDS = "HS_ERROR send:";
        private const string KEY_WORDS_RECEIVE = "HS_ERROR receive:";
        public static List<byte[]> ReadCommands(string file)
        {
            if( !File.Exists(file))
            {
                return null;
            }


            List<byte[]> ret = new List<byte[]>();

            // Encoding.Default is the system default encoding, so the log must be written in it.
            using (StreamReader sr = new StreamReader(file, Encoding.Default))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    var index = line.IndexOf(KEY_WORDS);
                    if (index < 0)
                    {
                        continue;
                    }
                    var len = line.Length;
                    // Skips lines where the marker ends the line, leaving no payload after it.
                    if (index + KEY_WORDS.Length >= len)
                    {
                        continue;
                    }
                    var msg = line.Substring(index + KEY_WORDS.Length);
                    if (string.IsNullOrWhiteSpace(msg))
                    {
                        continue;
                    }
                    ret.Add(msg.String2Bytes());
                }
            }
            return ret;
        }

        /// <summary>
        /// Pairs a payload with the milliseconds LocalClientEx waits before sending it.
        /// </summary>
        public class MessageWrapper
        {
            public MessageWrapper()
            {

            }

            public MessageWrapper(long time, byte[] message)
            {
                this.WaitTime = time;
                this.Message = message;
            }
            public long WaitTime
            {
                get;
                set;
            }

            public byte[] Message
            {
                get;
                set;
            }
        }

        public static List<MessageWrapper> ReadCommandsEx(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }


            // 获取上一个时间，再获取当前时间，用当前时间减去上一个时间 ，就是最后时间，当前时间做上一个时间，继续
            long previousTime = 0; ;
            List<MessageWrapper> ret = new List<MessageWrapper>();

            // All send payloads come first in the result, then all receive payloads, regardless of
            // where they sit in the log.
            var sends = ReadCommands(file);
            if (null != sends)
            {
                foreach(var send in sends)
                {
                    // Send payloads get a fixed delay of 15 ms.
                    ret.Add(new MessageWrapper(15, send));
                }
            }

            using (StreamReader sr = new StreamReader(file, Encoding.Default))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    var index = line.IndexOf(KEY_WORDS_RECEIVE);
                    if (index < 0)
                    {
                        continue;
                    }
                    var len = line.Length;
                    if (index + KEY_WORDS.Length >= len)
                    {
                        continue;
                    }
                    var msg = line.Substring(index + KEY_WORDS_RECEIVE.Length);
                    if (string.IsNullOrWhiteSpace(msg))
                    {
                        continue;
                    }

                    // A receive line shorter than 23 characters makes Substring throw, and a
                    // prefix that is not a timestamp makes GetTime throw; either exception leaves
                    // ReadCommandsEx.
                    var timeStr = line.Substring(0, DEMO_TIME_STR_LEN);

                    var time = GetTime(timeStr);
                    
                    // Delay is the gap to the previous receive line: 13:34:11,288 followed by
                    // 13:34:11,338 gives 50. The first receive line gets 0, which LocalClientEx
                    // replaces with its default delay.
                    var cv = time - previousTime;
                    if (previousTime == 0)
                    {
                        cv = 0;
                    }
                    previousTime = time;
                    ret.Add(new MessageWrapper(cv, msg.String2Bytes()));
                }
            }
            return ret;
        }

        private static long GetTime(string time)
        {
            try
            {
                var date = DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture);
                // Subtracts the tick count of 1970-01-01, giving milliseconds since the Unix
                // epoch.
                return (date.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
            }
            catch (Exception e)
            {
                GlobalConst.LogError(time + ":" + e.ToString());
                // Logs the bad text and rethrows, so the caller sees the parse failure.
                throw e;
            }
        }
    }
}
