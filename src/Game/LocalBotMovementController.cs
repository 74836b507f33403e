/*
 * Walks a bot along a path from the bots manager, alternating random walking and waiting periods.
 * The constructor picks a speed, a path and the node nearest the bot, and places the bot on that
 * node. Each Update either counts down a wait or steps toward the current node, advancing to the
 * next node, wrapping to the first, once within MinDistanceToNode.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game
{
    public class LocalBotMovementController : IBotMovementController, IUpdatable
    {
        public LocalBotMovementController(IServices services,Transform transform, ICharacterView characterView, BotMovementSettings movementSettings)
        {
            _clientManager = services.GetService<IClientManager>();
            _characterView = characterView;
            _movementSettings = movementSettings;
            _transform = transform;
            _speed = UnityEngine.Random.Range(movementSettings.Speed.x,movementSettings.Speed.y);
            _botsManager = services.GetService<IClientBotsManager>();
            var pathId = _movementSettings.Path[UnityEngine.Random.Range(0, _movementSettings.Path.Length)];
            _path = _botsManager.GetPath(pathId);
            _currentNode = _path.GetNearestNode(_transform.position);
            // _dir holds the position of the current node, the point Update moves toward.
            _dir = _path.GetNodePosition(_currentNode);
            GenerateNextWaitDelay();
            _transform.position = _dir;
        }
        
        private IPath _path;

        private float _timer;
        private int _currentNode; 
        private Vector3 _dir;
        private float _nextWaitDelay;
        private float _waitTimer;
        private float _speed;
        
        private readonly IClientManager _clientManager;
        private readonly ICharacterView _characterView;
        private readonly IClientBotsManager _botsManager;
        private readonly BotMovementSettings _movementSettings;
        private readonly Transform _transform;
        private const float MinDistanceToNode = 0.5f;

        private void GenerateNextWaitDelay()
        {
            _nextWaitDelay = UnityEngine.Random.Range(_movementSettings.WalkDuration.x, _movementSettings.WalkDuration.y);
        }

        void IUpdatable.Update()
        {
            if (_waitTimer > 0)
            {
                _waitTimer -= _clientManager.DeltaTime;
                _characterView.isMoving = false;
                return;
            }
            
            _characterView.isMoving = true;
            _timer += _clientManager.DeltaTime;
            // Coming within 0.5 units of the node advances the target; from the last node it wraps
            // back to node 0.
            if (_path.GetVectorToNode(_transform.position,_currentNode).magnitude < MinDistanceToNode)
            {
                _currentNode++;
                if (_currentNode >= _path.NodesCount)
                {
                    _currentNode = 0;
                }
                _dir = _path.GetNodePosition(_currentNode);
            }

            // After walking longer than a delay drawn from WalkDuration, e.g. 3 seconds, a wait
            // drawn from WaitDuration starts; the bot still moves during this frame.
            if (_timer > _nextWaitDelay)
            {
                _timer = 0;
                GenerateNextWaitDelay();
                _waitTimer = UnityEngine.Random.Range(_movementSettings.WaitDuration.x, _movementSettings.WaitDuration.y);
            }
            
            // MoveTowards moves at most speed times delta time and never passes the node.
            _transform.position = Vector3.MoveTowards(_transform.position, _dir, _speed * _clientManager.DeltaTime);
        }

        void IBotMovementController.TeleportRandom()
        {
            // Only the position changes; _currentNode stays the same, so walking resumes toward
            // the same node.
            _transform.position = _path.GetRandomNodePosition();
        }

        float IBotMovementController.Speed => _speed;
    }
}
