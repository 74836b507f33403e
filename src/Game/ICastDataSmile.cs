/*
 * Cast data that carries the id of the smile being cast.
 */
namespace Game
{
    public interface ICastDataSmile : ICastData
    {
        int SmileId { get; }
    }
}
