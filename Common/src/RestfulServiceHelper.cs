using System;
using System.IO;
using System.Net.Http;
using System.Web.Script.Serialization;

namespace Common
{
    /// <summary>
    /// Calls of the share server's REST services.
    /// </summary>
    public static class RestfulServiceHelper
    {
        /// <summary>
        /// Uploads a file with its title as multipart form data to baseUrl/method and returns the
        /// server's JSON answer as T (the text itself when T is string). A failed upload gives the
        /// text "false".
        /// </summary>
        public static T syncInvokeIncFile<T>(string baseUrl, string method, string title, string filePath)
        {
            string answer;
            try
            {
                using (HttpClient client = new HttpClient())
                using (MultipartFormDataContent form = new MultipartFormDataContent())
                using (FileStream fs = File.OpenRead(filePath))
                {
                    client.Timeout = TimeSpan.FromSeconds(60);
                    form.Add(new StringContent(title ?? ""), "title");
                    form.Add(new StreamContent(fs), "file", Path.GetFileName(filePath));
                    HttpResponseMessage response = client.PostAsync(baseUrl.TrimEnd('/') + "/" + method, form).Result;
                    answer = response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : "false";
                }
            }
            catch (Exception e)
            {
                GlobalConst.LogError("syncInvokeIncFile " + baseUrl + "/" + method + ": " + e.Message);
                answer = "false";
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)answer;
            }
            return answer == "false" ? default(T) : new JavaScriptSerializer().Deserialize<T>(answer);
        }
    }
}
