/*
 * An object with a unique id that raises OnSmile with smile cast data.
 */
using System;

namespace Game
{
    public interface INonPlayerSmileReceiver
    {
        void Init(IServices services);
        int GetUniqueId { get; }
        event Action<ICastDataSmile> OnSmile;
    }
}
