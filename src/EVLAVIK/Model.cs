using System;

namespace EVLAVIK
{
    /// <summary>
    /// Base of the view models: tells its listeners (views, the console) which property changed.
    /// </summary>
    public abstract class Model : IModel
    {
        public event Action<Model, string> propertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            propertyChanged?.Invoke(this, propertyName);
        }
    }
}
