/*
 * Empty marker; NewBot returns itself as this only on clients.
 */
namespace Game
{
    public interface IBotClientController
    {
    }
}
