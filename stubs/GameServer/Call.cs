// Stand-in for the game server's call handling (not the real one): checks who calls, runs the call
// against the user's state, and answers with the result, the server's time, the call's output
// fields and what changed in the user, the static data and the player's data.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>The server's own error codes.</summary>
    static class Errors
    {
        /// <summary>The client's protocol code: the client is older than the server takes.</summary>
        public const int ClientVersionRequireUpdate = 2;
        public const int UnknownUser = 100;
        public const int InvalidSession = 101;
        public const int NotEnoughResources = 102;
        public const int UnknownCall = 103;
        public const int InvalidParameters = 104;
        public const int NotPaid = 105;
        public const int NotAvailable = 106;
        public const int ServerError = 500;
    }

    sealed partial class Call
    {
        readonly Server _server;
        readonly string _name;
        readonly JObject _data;
        readonly string _userId, _session, _version;
        User _user;
        int _result, _error;
        readonly JObject _reply = new JObject();
        JObject _userChanges, _gameData, _dynamicData;

        public Call(Server server, string name, JObject request)
        {
            _server = server;
            _name = name;
            _data = (JObject)request["data"] ?? new JObject();
            _userId = request.Value<string>("id_user");
            _session = request.Value<string>("session");
            _version = request.Value<string>("version");
        }

        public JObject Answer()
        {
            Action handler = Handler();
            if (handler == null) Fail(Errors.UnknownCall);
            else if (_server.IsOutdated(_version)) Fail(Errors.ClientVersionRequireUpdate);
            else if (SignedIn()) handler();
            JObject answer = new JObject
            {
                ["result"] = _error == 0 ? (_result == 0 ? 1 : _result) : -1,
                ["errorCode"] = _error,
                ["serverTime"] = _server.Clock,
                ["reply"] = _reply,
            };
            if (_error == 0)
            {
                if (_userChanges != null) answer["user"] = _userChanges;
                if (_gameData != null) answer["gameData"] = _gameData;
                if (_dynamicData != null) answer["dynamicData"] = _dynamicData;
            }
            return answer;
        }

        /// <summary>Calls other than registering, logging in and echoing need the user's session.</summary>
        bool SignedIn()
        {
            if (_name == "CallUserRegister" || _name == "CallUserLogin" || _name == "CallEcho") return true;
            _user = _server.users.Find(_userId);
            if (_user == null) return Fail(Errors.UnknownUser);
            if (_user.session != _session) return Fail(Errors.InvalidSession);
            return true;
        }

        bool Fail(int error)
        {
            _error = error;
            return false;
        }

        string Text(string field) => _data.Value<string>(field);

        /// <summary>Sends these fields of the user again.</summary>
        void UserChanged(params string[] fields)
        {
            JObject json = _user.Json();
            _userChanges = _userChanges ?? new JObject();
            foreach (string field in fields) _userChanges[field] = json[field];
        }

        /// <summary>Sends one entry of a section of the player's data again (or its removal, for null).</summary>
        void DataChanged(string section, string id)
        {
            _dynamicData = _dynamicData ?? new JObject();
            JToken entry = _user.data[section]?[id];
            if (entry != null)
            {
                if (!(_dynamicData[section] is JObject changed)) _dynamicData[section] = changed = new JObject();
                changed[id] = entry.DeepClone();
            }
            else
            {
                if (!(_dynamicData["removed"] is JObject removed)) _dynamicData["removed"] = removed = new JObject();
                if (!(removed[section] is JArray ids)) removed[section] = ids = new JArray();
                ids.Add(id);
            }
        }

        /// <summary>Takes a price from the user's resources, or fails when they are too few.</summary>
        bool Pay(string resource, int amount)
        {
            if (_user.Amount(resource) < amount) return Fail(Errors.NotEnoughResources);
            _user.resources[resource] = _user.Amount(resource) - amount;
            return true;
        }

        void Give(string resource, int amount) => _user.resources[resource] = _user.Amount(resource) + amount;

        /// <summary>The gems that buy an amount of a resource, at the resource's premium price.</summary>
        int Premium(string resource, int amount) =>
            (int)Math.Ceiling(amount * (_server.data.Section("resources")?[resource]?.Value<double?>("premium_price") ?? 0));

        /// <summary>The handler of the call: each area's file gives its own calls.</summary>
        Action Handler() => UserHandler() ?? BuildingHandler() ?? ItemHandler() ?? PurchaseHandler() ?? QuestHandler() ?? IdleHandler();

        Action UserHandler()
        {
            switch (_name)
            {
                case "CallEcho": return () => _reply["voice"] = Text("voice");
                case "CallUserRegister": return Register;
                case "CallUserLogin": return Login;
                case "CallUpdateNick": return UpdateNick;
                case "CallUserUpdateToken": return UpdateToken;
                case "CallUserFillWarehouse": return FillWarehouse;
                case "CallUserConvertResource": return ConvertResource;
                case "CallTestTid": return () => _reply["v"] = _user.grantedTids.Contains(Text("tid") ?? "");
                default: return null;
            }
        }
    }
}
