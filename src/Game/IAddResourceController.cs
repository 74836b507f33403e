/*
 * Shows a gained game resource under a parent, using the currency data.
 */
using UnityEngine;

namespace Game
{
    public interface IAddResourceController
    {
        void Init(ICurrencyManager currencyManager);
        void Play(GameResource gameResource, Transform parent);
    }
}
