using System;
using System.Collections.Generic;

namespace EVLAVIK
{
    /// <summary>
    /// Holds one model per type. GetModel makes it on first use; CreateModel makes a new one that
    /// replaces it.
    /// </summary>
    public class ModelManager : Singleton<ModelManager>
    {
        private readonly Dictionary<Type, DictionaryModel> _models = new Dictionary<Type, DictionaryModel>();

        public IEnumerable<DictionaryModel> Models => _models.Values;

        public T GetModel<T>() where T : DictionaryModel, new()
        {
            return _models.TryGetValue(typeof(T), out DictionaryModel model) ? (T)model : CreateModel<T>();
        }

        public T CreateModel<T>() where T : DictionaryModel, new()
        {
            T model = new T();
            _models[typeof(T)] = model;
            model.propertyChanged += ViewManager.Instance.OnModelPropertyChanged;
            return model;
        }
    }
}
