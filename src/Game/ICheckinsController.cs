/*
 * Flags check-ins by type, raises OnCheckin and returns the control for each type.
 */
using System;

namespace Game
{
    public interface ICheckinsController
    {
        void Init(IServices services);
        event Action<int> OnCheckin;
        void FlagCheckin(int checkinType);
        ICheckinCtrl GetCheckinCtrl(int checkinType);
    }
}
