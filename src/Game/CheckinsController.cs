/*
 * Keeps at most one check-in flagged at a time. Init takes the ICheckinCtrl from each configured
 * object, initialises it with this controller and indexes it by CheckinType. A tap on a check-in
 * calls FlagCheckin, which unflags the previous one and flags the new one. It then sends the
 * check-in through the client transmitter, raises OnCheckin and plays a sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EVLAVIK;

namespace Game
{
    public class CheckinsController : MonoBehaviour, ICheckinsController
    {
        public event Action<int> OnCheckin;

        [SerializeField] private GameObject[] _checkinsObjects;

        private int _lastCheckin = 0;
        private IServices _services;
        private ICheckinCtrl[] _checkinCtrls;
        private IClientTransmitter _clientTransmitter;
        private ISoundManager _soundManager;
        private Dictionary<int, ICheckinCtrl> _checkinCtrlsLookup;
        
        public void Init(IServices services)
        {
            _lastCheckin = 0;
            _services = services;
            _clientTransmitter = _services.GetService<IClientTransmitter>();
            _checkinCtrls = new ICheckinCtrl[_checkinsObjects.Length];
            _checkinCtrlsLookup = new Dictionary<int, ICheckinCtrl>(_checkinsObjects.Length);
            for (int i = 0; i < _checkinCtrls.Length; i++)
            {
                _checkinCtrls[i] = _checkinsObjects[i].GetComponent<ICheckinCtrl>();
                _checkinCtrls[i].Init(this);
                // Dictionary.Add throws on a repeated key, so every check-in type must be
                // distinct.
                _checkinCtrlsLookup.Add(_checkinCtrls[i].CheckinType, _checkinCtrls[i]);
            }

            _soundManager = _services.GetService<ISoundManager>();
        }

        void ICheckinsController.FlagCheckin(int checkinType)
        {
            // Tapping the check-in that is already flagged does nothing, so no repeat message or
            // sound goes out.
            if (_lastCheckin == checkinType &&
                _checkinCtrlsLookup[_lastCheckin].isFlag)
            {
                return;
            }
            
            // 0 means nothing is flagged yet. Tapping 3 and then 5 unflags 3 before flagging 5.
            if (_lastCheckin != 0)
            {
                _checkinCtrlsLookup[_lastCheckin].UnflagCheckin();
            }

            _lastCheckin = checkinType;
            _checkinCtrlsLookup[checkinType].FlagCheckin();
            _clientTransmitter.SendCheckin(checkinType, _services.GetService<IPlayer>().NetId);
            OnCheckin?.Invoke(checkinType);
            _soundManager.PlaySfxSound(Sounds.checkin);
        }

        /// <summary>
        /// Returns null for an unknown type instead of throwing.
        /// </summary>
        ICheckinCtrl ICheckinsController.GetCheckinCtrl(int checkinType)
        {
            _checkinCtrlsLookup.TryGetValue(checkinType, out var ctrl);
            return ctrl;
        }
    }
}
