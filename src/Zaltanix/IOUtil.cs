using System.IO;

namespace zaltanix
{
    /// <summary>Text files of the device: written whole (making their folder), read whole (null when missing), removed.</summary>
    public static class IOUtil
    {
        public static void SaveToFile(string path, string text)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, text);
        }

        public static string LoadStringFromFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static void RemoveFile(string path)
        {
            File.Delete(path);
        }
    }
}
