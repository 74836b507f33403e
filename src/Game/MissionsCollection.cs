/*
 * Holds the editor-assigned list of mission descriptions, indexes them by unique id when the asset
 * is enabled, and filters them by mission type. ProcessUpload is a coroutine that sends each
 * description's id, localized description and asset file name to a remote table chosen by the
 * mission type. It pauses between descriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game {
    [CreateAssetMenu(menuName = "Custom/Missions/Missions collection", fileName = "MissionsCollection_")]
    public class MissionsCollection : UniqueObject {
        [SerializeField] private List<MissionDescription> _missionDescriptions;
        /// <summary>
        /// Stays empty until OnEnable fills it; Dictionary.Add throws if two descriptions share a
        /// uniqueId.
        /// </summary>
        private readonly Dictionary<int, MissionDescription> _descriptions = new Dictionary<int, MissionDescription>();

        public Dictionary<int, MissionDescription> Descriptions => _descriptions;

        private void OnEnable() {
            for (int i = 0; i < _missionDescriptions.Count; i++) {
                _descriptions.Add(_missionDescriptions[i].uniqueId, _missionDescriptions[i]);
            }
        }

        /// <summary>
        /// Returns every description of the given type in list order, in a new list; no other
        /// activity check is made.
        /// </summary>
        public List<MissionDescription> GetActiveMissionsOfType(MissionTypes missionType) {
            List<MissionDescription> result = new List<MissionDescription>();
            for (int i = 0; i < _missionDescriptions.Count; i++) {
                if (_missionDescriptions[i].MissionType == missionType) {
                    result.Add(_missionDescriptions[i]);
                }	
            }
            return result;
        }

        private IEnumerator ProcessUpload() {
            foreach (var description in _missionDescriptions) {
                var param = new Dictionary<string, string>();
                param.Clear();
                switch (description.MissionType)
                {
                    case MissionTypes.Campaign:
                        param.Add("id", description.uniqueId.ToString());
                        // The localized description is converted to a string implicitly.
                        param.Add("name", description.Description);
                        param.Add("file", description.name);
                        CloudConnectorCore.CreateObject(param, "CampaignMissions", false);
                        break;
                    case MissionTypes.Quest:
                        param.Add("id", description.uniqueId.ToString());
                        param.Add("name", description.Description);
                        param.Add("file", description.name);
                        CloudConnectorCore.CreateObject(param, "QuestMissions", false);
                        break;
                    case MissionTypes.Bosses:
                        param.Add("id", description.uniqueId.ToString());
                        param.Add("name", description.Description);
                        param.Add("file", description.name);
                        CloudConnectorCore.CreateObject(param, "MonsterMissions", false);
                        break;
                }
                // Waits two seconds after each description, so n descriptions take about 2n
                // seconds.
                yield return new WaitForSeconds(2);
			}

            Debug.Log("---FINISH---");
        }
    }
}
