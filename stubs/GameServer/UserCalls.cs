// Stand-in for the game server's user calls (not the real one): register, login, nick, token, and
// buying resources with gems.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed partial class Call
    {
        void SignIn()
        {
            _user.session = Guid.NewGuid().ToString("N");
            _reply["session"] = _user.session;
            CountDailyLogin();
            _userChanges = _user.Json();
            _dynamicData = (JObject)_user.data.DeepClone();
        }

        void Register()
        {
            _user = _server.users.Create(_server.data);
            _user.device = Text("device");
            _user.country = Text("country");
            SignIn();
            _gameData = _server.data.Changed(null);
        }

        /// <summary>Sends again only the sections of static data whose CRC differs from the client's.</summary>
        void Login()
        {
            _user = _server.users.Find(Text("user"));
            if (_user == null)
            {
                Fail(Errors.UnknownUser);
                return;
            }
            if (Text("country") != null) _user.country = Text("country");
            SignIn();
            _gameData = _server.data.Changed(_data["crc"] as JObject);
        }

        void UpdateNick()
        {
            if (string.IsNullOrEmpty(Text("nick")))
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            _user.nick = Text("nick");
            UserChanged("nick");
        }

        void UpdateToken()
        {
            _user.language = Text("language");
            _user.token = Text("token");
        }

        /// <summary>Fills a resource up to a share of its storage; the gems pay for what is added.</summary>
        void FillWarehouse()
        {
            string resource = Text("resource");
            int capacity = _server.data.Section("resources")?[resource]?.Value<int?>("max_amount") ?? 0;
            int added = (int)Math.Floor(capacity * _data.Value<double>("percentage")) - _user.Amount(resource);
            if (added <= 0)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            if (!Pay("gems", Premium(resource, added))) return;
            Give(resource, added);
            UserChanged("resources");
        }

        void ConvertResource()
        {
            string resource = Text("resource");
            int amount = _data.Value<int>("amount");
            if (amount <= 0 || _server.data.Section("resources")?[resource] == null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            if (!Pay("gems", Premium(resource, amount))) return;
            Give(resource, amount);
            UserChanged("resources");
        }
    }
}
