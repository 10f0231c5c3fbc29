/*
 * Keeps at most one configuration object per runtime type in a single shared instance, so one part
 * of the game can store a config and another can fetch it by type.
 */
using System;
using System.Collections.Generic;

namespace aldetor.util
{
    public class ContextConfigStore
    {
        private static ContextConfigStore instance = null;

        public static ContextConfigStore Instance
        {
            get 
            {
                if (instance == null)
                {
                    instance = new ContextConfigStore();
                }

                return instance;
            }
        }

        private Dictionary<Type, object> configStore = new Dictionary<Type, System.Object>();

        public ContextConfigStore()
        {
        }
            
        public void StoreConfig(System.Object _config)
        {
            // The key is the object's runtime type, not the declared one, so a subclass instance
            // is found only by asking for that subclass; storing a second object of the same type
            // replaces the first.
            Type config_type = _config.GetType();
            if (this.configStore.ContainsKey(config_type))
            {
                this.configStore[config_type] = _config;
            }
            else
            {
                this.configStore.Add(config_type, _config);
            }
        }

        public T GetConfig<T>() where T : class
        {
            Type config_type = typeof(T);
            if (this.configStore.ContainsKey(config_type))
            {
                return this.configStore[config_type] as T;
            }
            else
            {
                return null;
            }
        }
    }
}
