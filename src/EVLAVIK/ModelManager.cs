using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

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

        /// <summary>
        /// The model is registered before its constructor runs, so a constructor that looks up its own model
        /// or view (MissionsBoxModel) gets this one.
        /// </summary>
        public T CreateModel<T>() where T : DictionaryModel, new()
        {
            var model = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            _models[typeof(T)] = model;
            try
            {
                typeof(T).GetConstructor(Type.EmptyTypes).Invoke(model, null);
            }
            catch (TargetInvocationException e)
            {
                _models.Remove(typeof(T));
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            model.propertyChanged += ViewManager.Instance.OnModelPropertyChanged;
            return model;
        }
    }
}
