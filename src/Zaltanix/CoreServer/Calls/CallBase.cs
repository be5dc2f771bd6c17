using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenject;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.protocol;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// A call to the game server. Its public fields are what it sends and, once the server answers,
    /// what the server gave back; the user, the static data and the player's data are updated from
    /// the answer before success runs. A call the server refuses, or that cannot reach it, runs
    /// failure with errorCode set.
    /// </summary>
    public abstract class CallBase
    {
        [Inject] private IWebCallEngine _webEngine;
        [Inject] private ServerTimeController _serverTimeController;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] private IGameStaticModel _gameData;
        [Inject(Id = "localplayer")] private IGameDynamicModel _dynamicData;

        [JsonIgnore] public int result;
        [JsonIgnore] public int errorCode;

        [JsonIgnore] public IGameDynamicModel dynamicData => _dynamicData;

        [JsonIgnore] protected UserModel userModel => _userModel;

        [JsonIgnore] protected IGameStaticModel gameData => _gameData;

        public void Call(Action<CallBase> success, Action<CallBase> failure)
        {
            CallRequest request = new CallRequest
            {
                version = UnityEngine.Application.version,
                id_user = _userModel.id_user,
                session = _userModel.session,
                data = JObject.FromObject(Request()),
            };
            _webEngine.Send(GetType().Name, JsonConvert.SerializeObject(request),
                reply => OnReply(reply, success, failure),
                error =>
                {
                    result = -1;
                    errorCode = ErrorCodes.ConnectionError;
                    failure?.Invoke(this);
                });
        }

        /// <summary>What the call sends: its own fields, unless a call sends something else.</summary>
        protected virtual object Request()
        {
            return this;
        }

        /// <summary>Runs once the models are updated from a successful answer, before success.</summary>
        protected virtual void OnSuccess()
        {
        }

        private void OnReply(string text, Action<CallBase> success, Action<CallBase> failure)
        {
            CallResponse response = JsonConvert.DeserializeObject<CallResponse>(text);
            _serverTimeController.Sync(response.serverTime);
            result = response.result;
            errorCode = response.errorCode;
            if (errorCode != ErrorCodes.None)
            {
                failure?.Invoke(this);
                return;
            }

            Populate(response.user, _userModel);
            Populate(response.gameData, _gameData);
            Populate(response.dynamicData, _dynamicData);
            Populate(response.reply, this);
            OnSuccess();
            success?.Invoke(this);
        }

        private static void Populate(JObject json, object target)
        {
            if (json != null)
            {
                JsonConvert.PopulateObject(json.ToString(Formatting.None), target);
            }
        }
    }
}
