/*
 * A scene singleton that hands out farm visitors from GameObjectPool and takes them back. Update
 * ages each visitor by the frame time and returns it to the pool once its time runs out; ClearAll
 * returns all of them at once. The two Refresh methods hold no state: they only switch scene
 * objects on or off by a count read from the systems passed in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The visitors of the farms: a tap on a crop brings one there (up to maxClients at a time),
    /// who leaves after visitDuration seconds. The first farm's level opens the underground
    /// entrances (undergrounds[i] from level i + 1), and its vehicles bring cars to the landing
    /// areas (one car for each vehicle built).
    /// </summary>
    public class NewClientsController : MonoBehaviour
    {
        /// <summary>
        /// The pool name that AddNewClient asks GameObjectPool for; the pooled object must carry a
        /// NewClientView.
        /// </summary>
        public const string CLIENT_NAME = "NewClient";

        /// <summary>
        /// Set in Awake; OnDestroy clears it only while it still points here, so a newer instance
        /// that replaced it keeps it.
        /// </summary>
        public static NewClientsController instance { get; private set; }

        public int maxClients = 20;
        public float visitDuration = 6f;
        public GameObject[] undergrounds = new GameObject[0];
        public GameObject[] landingAreasCars = new GameObject[0];

        private readonly List<NewClientView> _clients = new List<NewClientView>();

        public int clientsCount => _clients.Count;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Update()
        {
            // Walks backwards so RemoveAt does not shift an unvisited client into the index just
            // checked.
            for (int i = _clients.Count - 1; i >= 0; i--)
            {
                NewClientView client = _clients[i];
                client.timeLeft -= Time.deltaTime;
                if (client.timeLeft <= 0f)
                {
                    _clients.RemoveAt(i);
                    GameObjectPool.instance.unloadObject(client.gameObject);
                }
            }
        }

        public void AddNewClient(Transform dropTransform)
        {
            // At the cap the tap is dropped, not queued.
            if (_clients.Count >= maxClients)
            {
                return;
            }
            NewClientView client = GameObjectPool.instance.getObject(CLIENT_NAME).GetComponent<NewClientView>();
            client.transform.position = dropTransform.position;
            client.timeLeft = visitDuration;
            _clients.Add(client);
        }

        public void ClearAll()
        {
            foreach (NewClientView client in _clients)
            {
                GameObjectPool.instance.unloadObject(client.gameObject);
            }
            // Emptied after the loop, since removing inside a foreach would throw.
            _clients.Clear();
        }

        public void RefreshUnderground(FarmSystem farmSystem)
        {
            int level = farmSystem.Level;
            for (int i = 0; i < undergrounds.Length; i++)
            {
                // With level 2, undergrounds[0] and [1] are shown and the rest hidden.
                undergrounds[i].SetActive(i < level);
            }
        }

        public void RefreshLandingAreasCars(FarmSystem farmSystem, GameController gameController)
        {
            FarmModel farm = farmSystem.GetModel(0);
            // With the game disabled or no first farm, every car is hidden.
            int cars = farm != null && gameController.isEnabled ? farm.GetNumVehicles() : 0;
            for (int i = 0; i < landingAreasCars.Length; i++)
            {
                landingAreasCars[i].SetActive(i < cars);
            }
        }
    }
}
