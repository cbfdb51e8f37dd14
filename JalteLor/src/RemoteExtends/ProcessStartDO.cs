/*
 * Holds the course ID, user ID, teacher flag and process info, and Json.NET maps each property to
 * a camelCase JSON key.
 */
using Newtonsoft.Json;
using System;

namespace JalteLor.RemoteExtends
{
    [Serializable]
    public class ProcessStartDO : RemoteExtendsDO
    {
        [JsonProperty("courseId")]
        public string CourseId { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        /// <summary>
        /// A JSON boolean; stays false when the key is missing.
        /// </summary>
        [JsonProperty("isTeacher")]
        public bool IsTeacher { get; set; }

        [JsonProperty("processInfo")]
        public string ProcessInfo { get; set; }
    }
}
