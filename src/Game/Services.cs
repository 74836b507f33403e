/*
 * Service registry keyed by the generic type argument, so a service must be requested under the
 * same type it was added with; a missing one logs an error and returns default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class Services : MonoBehaviour, IServices
    {
        private Dictionary<object, object> _services = new Dictionary<object, object>();
        /// <summary>
        /// Dictionary.Add throws if a service of this type is already registered.
        /// </summary>
        void IServices.AddService<T>(T t) => _services.Add(typeof(T), t);

        bool IServices.HasService<T>() => _services.ContainsKey(typeof(T));

        T IServices.GetService<T>()
        {
            if (_services.ContainsKey(typeof(T)))
                return (T) _services[typeof(T)];
            Debug.LogError("Service of type::" + typeof(T) + " not finded");

            return default(T);
        }
    }
}
