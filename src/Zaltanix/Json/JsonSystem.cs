using Newtonsoft.Json;

namespace zaltanix.json
{
    /// <summary>
    /// JSON over Newtonsoft.Json: compact output, fields in declaration order, dictionary keys as
    /// property names.
    /// </summary>
    public class JsonSystem : IJsonSystem
    {
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public void PopulateObject(string json, object target)
        {
            JsonConvert.PopulateObject(json, target);
        }
    }
}
