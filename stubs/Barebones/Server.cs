// Stand-in for Barebones MSF's server side: a server behaviour that initializes the
// ServerModuleBehaviour modules on its object and children (each after the modules it depends on),
// listens with the socket from Msf.Advanced.ServerSocketFactory and hands each peer's messages to the
// handlers the modules set; and the master server behaviour, which does so on its port.
using System;
using System.Collections.Generic;
using System.Linq;
using Barebones.Networking;
using UnityEngine;

namespace Barebones.MasterServer
{
    public interface IServerModule
    {
        IEnumerable<Type> Dependencies { get; }

        IEnumerable<Type> OptionalDependencies { get; }

        void Initialize(IServer server);
    }

    public interface IServer
    {
        T GetModule<T>() where T : class, IServerModule;

        void SetHandler(short opCode, IncommingMessageHandler handler);
    }

    public class ServerModuleBehaviour : MonoBehaviour, IServerModule
    {
        private static readonly Dictionary<Type, ServerModuleBehaviour> _instances = new Dictionary<Type, ServerModuleBehaviour>();
        private readonly List<Type> _dependencies = new List<Type>();
        private readonly List<Type> _optionalDependencies = new List<Type>();

        public IEnumerable<Type> Dependencies => _dependencies;

        public IEnumerable<Type> OptionalDependencies => _optionalDependencies;

        /// <summary>This module is initialized only after a module of type T.</summary>
        public void AddDependency<T>() => _dependencies.Add(typeof(T));

        /// <summary>This module is initialized after a module of type T, if the server has one.</summary>
        public void AddOptionalDependency<T>() => _optionalDependencies.Add(typeof(T));

        public virtual void Initialize(IServer server)
        {
        }

        /// <summary>True when another live module of this type exists (this one is then to go).</summary>
        protected bool DestroyIfExists()
        {
            if (_instances.TryGetValue(GetType(), out ServerModuleBehaviour existing) && existing != null && existing != this)
                return true;
            _instances[GetType()] = this;
            return false;
        }
    }

    public class ServerBehaviour : MonoBehaviour, IServer
    {
        private readonly List<IServerModule> _modules = new List<IServerModule>();
        private readonly HashSet<IServerModule> _initialized = new HashSet<IServerModule>();
        private readonly Dictionary<short, IPacketHandler> _handlers = new Dictionary<short, IPacketHandler>();
        private IServerSocket _socket;

        public bool IsRunning { get; private set; }

        /// <summary>The port the server listens on.</summary>
        internal int Port { get; private set; }

        protected virtual void Start()
        {
            _modules.AddRange(GetComponentsInChildren<ServerModuleBehaviour>());
            InitializeModules();
        }

        private void InitializeModules()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (IServerModule module in _modules.Where(m => !_initialized.Contains(m)).ToList())
                {
                    if (!module.Dependencies.All(IsInitialized) || !module.OptionalDependencies.All(t => IsInitialized(t) || Find(t) == null))
                        continue;
                    module.Initialize(this);
                    _initialized.Add(module);
                    progress = true;
                }
            }
            foreach (IServerModule module in _modules.Where(m => !_initialized.Contains(m)))
                Logs.Error(module.GetType().Name + " is not initialized: a module it depends on is missing");
        }

        private IServerModule Find(Type type) => _modules.FirstOrDefault(type.IsInstanceOfType);

        private bool IsInitialized(Type type) => Find(type) is { } module && _initialized.Contains(module);

        public T GetModule<T>() where T : class, IServerModule => Find(typeof(T)) as T;

        public void SetHandler(short opCode, IncommingMessageHandler handler) => _handlers[opCode] = new PacketHandler(opCode, handler);

        public void StartServer(int port)
        {
            _socket = (Msf.Advanced.ServerSocketFactory ?? throw new InvalidOperationException("Msf.Advanced.ServerSocketFactory is not set"))();
            _socket.Connected += peer => peer.MessageReceived += message => PacketHandler.Dispatch(_handlers, message);
            _socket.Listen(port);
            Port = port;
            IsRunning = true;
            Logs.Info(GetType().Name + " listening on port " + port);
        }

        public void StopServer()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            _socket.Stop();
        }

        protected virtual void OnDestroy() => StopServer();
    }

    public class MasterServerBehaviour : ServerBehaviour
    {
        /// <summary>The port the master listens on; -msfMasterPort overrides it.</summary>
        public int MasterPort = 5000;

        protected override void Start()
        {
            base.Start();
            StartServer(Msf.Args.IsProvided(Msf.Args.Names.MasterPort) ? Msf.Args.MasterPort : MasterPort);
        }
    }
}
