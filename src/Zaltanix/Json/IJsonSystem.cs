namespace zaltanix.json
{
    /// <summary>Reads and writes the game's models as JSON.</summary>
    public interface IJsonSystem
    {
        string SerializeObject(object value);

        T DeserializeObject<T>(string json);

        void PopulateObject(string json, object target);
    }
}
