/*
 * Spawns server-side bots and keeps track of them. Init must run before any interface call: it
 * resolves the services, collects one IPath from each path holder, loads the bot prefab from the
 * path given in the server settings, and starts a coroutine. That coroutine waits one second, then
 * creates a bot for each BotSettingsHolder under the bots holder. Every bot, whether it comes from
 * the coroutine or from PrepareBot, is instantiated under the holder, initialised,
 * network-spawned, and registered in the server manager's tables and the local bot set, after
 * which the updated object list is sent out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;

namespace Game
{
    public interface IBotsManager: IInitalizable
    {
        bool IsBot(INetworkObject netObject);
        
        IPath GetPath(int pathId);

        void PrepareBot(BotSettings botSettings, Vector2 position);
    }
    
    public class BotsManager : MonoBehaviour ,IBotsManager
    {
        [SerializeField]
        private GameObject _botsHolder;
        
        [SerializeField]
        private GameObject _bossPrefab;

        [SerializeField]
        private List<GameObject> _pathHolders;
        
        private IServices _services;
        private IServerManager _serverManager;
        
        private IBotSettingsPool _botSettingsPool;
        private IServerTransmitter _serverTransmitter;
        
        private List<IPath> _pathes;

        /// <summary>
        /// IsBot checks membership in this set, and the set only gains entries, since this class
        /// never removes a bot.
        /// </summary>
        private HashSet<INetworkObject> _bots;
        
        
        private GameObject _botObject;

        void IInitalizable.Init(IServices services)
        {
            _services = services;
            _serverManager = _services.GetService<IServerManager>();
            _botSettingsPool = _services.GetService<IBotSettingsPool>();
            _serverTransmitter = _services.GetService<IServerTransmitter>();

            _pathes = new List<IPath>();
            _bots = new HashSet<INetworkObject>();
            
            _pathes = _pathHolders.Select(x => x.GetComponent<IPath>()).ToList();
            
            _botObject = Resources.Load<GameObject>(_serverManager.GetServerSettings.BotPrefabPath);
            
            StartCoroutine(StartBots());
        }

        bool IBotsManager.IsBot(INetworkObject netObject)
        {
            return _bots.Contains(netObject);
        }
        
        IPath IBotsManager.GetPath(int pathId)
        {
            // The id wraps around the path count, so with three paths an id of 4 gives the path at
            // index 1.
            return _pathes[pathId % _pathes.Count];
        }

        void IBotsManager.PrepareBot(BotSettings botSettings, Vector2 position)
        {
            PrepareBot(botSettings, position);
        }

        private IEnumerator StartBots()
        {
            // Bots are created one second after Init rather than during it.
            yield return new WaitForSeconds(1);

            var botSettingsHolders = _botsHolder.GetComponentsInChildren<BotSettingsHolder>();

            for (int i = 0; i < botSettingsHolders.Length; i++)
            {
                PrepareBot(botSettingsHolders[i].Settings, botSettingsHolders[i].transform.position);
            }
        }
        
        private void PrepareBot(BotSettings botSettings, Vector3 position)
        {
            GameObject botObj = Instantiate(_botObject, _botsHolder.transform);
            botObj.transform.position = position;
            
            // Init and Setup both run before Spawn, so the bot is fully configured before Mirror
            // spawns it on the network.
            var bot = botObj.GetComponent<INewBot>();
            bot.Init(_services);
            bot.Setup(botSettings, true);
            
            NetworkServer.Spawn(botObj);
            // Dictionary.Add throws if a bot's NetId is already registered in either table.
            _serverManager.NetObjects.Add(bot.NetId, bot);
            _serverManager.Characters.Add(bot.NetId, bot);
            _bots.Add(bot);
            _serverTransmitter.SendUpdateNetworkObjects();
        }
    }
}
