using UnityEngine;

namespace EVLAVIK
{
    /// <summary>
    /// The view of one model. There is no art: showing and hiding activate and deactivate its
    /// game object.
    /// </summary>
    public class View : MonoBehaviour
    {
        public DictionaryModel model => GetComponent<ViewModelBinding>().model;

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            ViewManager.Instance.OnViewShown(this);
        }

        private void OnDisable()
        {
            ViewManager.Instance.OnViewHidden(this);
        }
    }
}
