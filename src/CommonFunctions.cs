using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SYRAREX.Winform
{
    // Calls to the back-end API: each POSTs the key/value pairs as one JSON object.
    public class CommonFunctions
    {
        private static readonly HttpClient client = new HttpClient();

        // The answer's rows as JObjects; null when the call failed.
        public async Task<List<dynamic>> GetDataFromApi(string url, Dictionary<string, object> keyValuePairs)
        {
            string text = await PostDataToApi(url, keyValuePairs);
            if (text == null)
            {
                return null;
            }

            JToken token = JToken.Parse(text);
            return (token as JArray ?? new JArray(token)).OfType<JObject>().Cast<dynamic>().ToList();
        }

        public Task<List<dynamic>> GetDataFromApiSingle(string url, Dictionary<string, object> keyValuePairs)
        {
            return GetDataFromApi(url, keyValuePairs);
        }

        public Task<string> GetXmlDataFromApi(string url, Dictionary<string, object> keyValuePairs)
        {
            return PostDataToApi(url, keyValuePairs);
        }

        // The answer's text; a failed call is shown to the user and gives null.
        public async Task<string> PostDataToApi(string url, Dictionary<string, object> keyValuePairs)
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(keyValuePairs), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }
    }
}
