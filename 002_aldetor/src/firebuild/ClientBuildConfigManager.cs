/*
 * Loads the build configuration asset once, on first access to Instance, and exposes its build
 * hash from then on.
 */
using UnityEngine;

namespace aldetor.firebuild {
    public class ClientBuildConfigManager
    {
        private static ClientBuildConfigManager instance;

        private ClientBuildConfig config;

        private ClientBuildConfigManager()
        {
            // Resources.Load returns null when no ClientBuildConfig asset of this type is in a
            // Resources folder, and BuildHash would then throw.
            this.config = Resources.Load<ClientBuildConfig>("ClientBuildConfig");
        }


        public static ClientBuildConfigManager Instance {
            get 
            {
                if (instance == null) 
                {
                    instance = new ClientBuildConfigManager();
                }
                return instance;
            }
        }
        
        public string BuildHash
        {
            get { return this.config.BuildHash; }
        }
    }
}
