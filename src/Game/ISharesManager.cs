/*
 * Shares data: JSON text, the database, items by id or by special id, hiding, client updates from
 * SharesDatabaseData, use of a special item and a likes count.
 */
namespace Game
{
    public interface ISharesManager
    {
        void Init(IServices services);
        string GetJsonData();
        SharesItems GetDatabase();
        SharesItem GetSharesItem(int id);
        SharesItem GetSpecialSharesItem(int id);
        void HideShares(int id);
        void UpdateDatabaseClient(SharesDatabaseData data);
        void UseSpecial(SharesItem item);
        int GetItemLikes();
        SharesDatabaseData GetDataDatabase();
    }
}
