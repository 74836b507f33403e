namespace Game
{
    /// <summary>
    /// Server object that players send smiles to and ask for its data.
    /// </summary>
    public interface IActionObject
    {
        void ReceiveSmile(int smileId, INetworkObject sender);
        void RequestData();
    }
}
