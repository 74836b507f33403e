// Stand-in for the Unity UI Extensions' UI_InfiniteScroll: Init takes the object's children as the
// scroll's items (the real one then wraps them around as the content scrolls; nothing scrolls here).
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public class UI_InfiniteScroll : MonoBehaviour
    {
        private readonly List<Transform> _items = new List<Transform>();

        public void Init()
        {
            _items.Clear();
            foreach (Transform child in transform)
                _items.Add(child);
        }
    }
}
