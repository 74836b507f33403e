using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EVLAVIK
{
    /// <summary>
    /// A model that keeps its properties by name; a property not set yet reads as default(T).
    /// Every set notifies the listeners, even when the value is the same.
    /// </summary>
    public class DictionaryModel : Model
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, object> Properties => _properties;

        public T GetProperty<T>([CallerMemberName] string propertyName = null)
        {
            return _properties.TryGetValue(propertyName, out object value) ? (T)value : default(T);
        }

        public void SetProperty(object value, [CallerMemberName] string propertyName = null)
        {
            SetProperty<object>(propertyName, value);
        }

        public void SetProperty<T>(string propertyName, T value)
        {
            _properties[propertyName] = value;
            OnPropertyChanged(propertyName);
        }

        protected T Model<T>() where T : DictionaryModel, new()
        {
            return ModelManager.Instance.GetModel<T>();
        }
    }
}
