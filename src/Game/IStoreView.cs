namespace Game
{
    /// <summary>Populates buy view</summary>
    public interface IStoreView
    {
        /// <summary>
        /// Binds a view to one store.
        /// </summary>
        void Init(IServices services, IStore store);
    }
}
