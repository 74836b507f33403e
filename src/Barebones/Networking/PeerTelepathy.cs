namespace Barebones.Networking
{
    /// <summary>
    /// A peer of ServerSocketTelepathy: one client connection of its Telepathy server, sent to by
    /// connection id.
    /// </summary>
    public class PeerTelepathy : BasePeer
    {
        private readonly int _connectionId;
        private readonly Telepathy.Server _server;
        private bool _isConnected;

        public PeerTelepathy(int connectionId, Telepathy.Server server)
        {
            _connectionId = connectionId;
            _server = server;
        }

        public override bool IsConnected => _isConnected;

        public void SetIsConnected(bool status)
        {
            _isConnected = status;
        }

        public override void SendMessage(IMessage message, DeliveryMethod deliveryMethod)
        {
            if (_isConnected)
                _server.Send(_connectionId, message.ToBytes());
        }

        /// <summary>
        /// The socket's Disconnected follows when the server takes the closed connection.
        /// </summary>
        public override void Disconnect(string reason)
        {
            _server.Disconnect(_connectionId);
        }
    }
}
