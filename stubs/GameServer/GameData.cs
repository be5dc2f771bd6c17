// Stand-in for the game server's data (not the real one): the static game data of a data file, a
// CRC of each of its sections, and the state a new player starts with.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed class GameData
    {
        readonly JObject _file;

        public GameData(string path)
        {
            _file = JObject.Parse(File.ReadAllText(path));
        }

        public JObject Static => (JObject)_file["gameData"];

        public JObject NewPlayer => (JObject)_file["newPlayer"];

        public JToken Section(string name) => Static[name];

        public string Crc(string section) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Static[section].ToString(Formatting.None)))).ToLowerInvariant();

        /// <summary>The sections whose CRC differs from the client's (all of them for a client that sent none), with their CRCs.</summary>
        public JObject Changed(JObject clientCrcs)
        {
            JObject sections = new JObject();
            JObject crcs = new JObject();
            foreach (JProperty section in Static.Properties().Where(p => p.Name != "crc"))
            {
                string crc = Crc(section.Name);
                if (clientCrcs?.Value<string>(section.Name) == crc) continue;
                sections[section.Name] = section.Value.DeepClone();
                crcs[section.Name] = crc;
            }
            sections["crc"] = crcs;
            return sections;
        }
    }
}
