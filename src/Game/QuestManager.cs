/*
 * Sets up the quest objects placed in the scene. At init it takes the IQuestObject component from
 * each holder, registers it in the server manager's ActionObjects under its Id, and then calls its
 * Init with the shared services. A component that is not also an IActionObject makes the explicit
 * cast throw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class QuestManager : MonoBehaviour, IQuestManager, IInitalizable
    {
        [SerializeField] private GameObject[] _questObjectHolders;
        private IServices _services;
        private List<IQuestObject> _questObjects = new List<IQuestObject>();

        void IInitalizable.Init(IServices services)
        {
            _services = services;
            var serverManager = _services.GetService<IServerManager>();
            _questObjectHolders.SafetyForEach(x =>
            {
                var questObject = x.GetComponent<IQuestObject>();
                _questObjects.Add(questObject);
                // Registration comes before Init, so a quest is already reachable by Id when its
                // Init sends its first data.
                serverManager.ActionObjects.Add(questObject.Id, (IActionObject) questObject);
                questObject.Init(_services);
            });
        }
    }
}
