using UnityEngine;

namespace EVLAVIK
{
    /// <summary>
    /// Binds a view to its model.
    /// </summary>
    public class ViewModelBinding : MonoBehaviour
    {
        public DictionaryModel model;

        public View view;
    }
}
