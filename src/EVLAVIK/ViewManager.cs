using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EVLAVIK
{
    /// <summary>
    /// One view per model type, made on first use under the "Views" object and bound to the
    /// ModelManager's model of that type. A view also follows its model's ShowHide property.
    /// </summary>
    public class ViewManager : Singleton<ViewManager>
    {
        private readonly Dictionary<string, View> _views = new Dictionary<string, View>();
        private GameObject _root;
        private MonoBehaviour _coroutines;

        public event Action<View, DictionaryModel> ViewShown;

        public event Action<View, DictionaryModel> ViewHidden;

        /// <summary>The views that exist now, shown or not.</summary>
        public IEnumerable<View> Views => _views.Values.Where(v => v != null);

        public View GetView<T>() where T : DictionaryModel, new()
        {
            return GetView(ModelManager.Instance.GetModel<T>());
        }

        public View GetView(string typeName)
        {
            DictionaryModel model = ModelManager.Instance.Models.FirstOrDefault(m => m.GetType().Name == typeName);
            return model == null ? null : GetView(model);
        }

        public void ShowView<T>() where T : DictionaryModel, new()
        {
            GetView<T>().Show();
        }

        public void HideView<T>() where T : DictionaryModel, new()
        {
            GetView<T>().Hide();
        }

        private View GetView(DictionaryModel model)
        {
            string typeName = model.GetType().Name;
            if (_views.TryGetValue(typeName, out View view) && view != null)
            {
                return view;
            }
            if (_root == null)
            {
                _root = new GameObject("Views");
                _coroutines = _root.AddComponent<MonoBehaviourEvent>();
            }
            var viewObject = new GameObject(typeName);
            viewObject.SetActive(false);
            viewObject.transform.SetParent(_root.transform);
            view = viewObject.AddComponent<View>();
            viewObject.AddComponent<MonoBehaviourEvent>();
            var binding = viewObject.AddComponent<ViewModelBinding>();
            binding.model = model;
            binding.view = view;
            _views[typeName] = view;
            return view;
        }

        /// <summary>
        /// Callers set ShowHide and then hook the view's disable event before they hide it, so the
        /// view follows ShowHide at the start of the next frame.
        /// </summary>
        internal void OnModelPropertyChanged(Model model, string propertyName)
        {
            if (propertyName != "ShowHide")
            {
                return;
            }
            var dictionaryModel = (DictionaryModel)model;
            GetView(dictionaryModel);
            _coroutines.StartCoroutine(FollowShowHide(dictionaryModel));
        }

        private IEnumerator FollowShowHide(DictionaryModel model)
        {
            yield return null;
            View view = GetView(model);
            if (model.GetProperty<bool>("ShowHide"))
            {
                view.Show();
            }
            else
            {
                view.Hide();
            }
        }

        internal void OnViewShown(View view)
        {
            ViewShown?.Invoke(view, view.model);
        }

        internal void OnViewHidden(View view)
        {
            ViewHidden?.Invoke(view, view.model);
        }
    }
}
