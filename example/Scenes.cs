// The two scenes of the game as the engine's scene files would hold them: each a list of root
// objects, built from their prefabs in Resources/scenes. Objects that find each other through a
// scene reference are in one prefab.
using UnityEngine;

namespace aldetor.example
{
    public static class Scenes
    {
        // the screen controller before the objects that push screens: its Start clears its stack
        private static readonly string[] boot =
        {
            "scenes/EventSystem", "scenes/MenuScreens", "scenes/boot/AudioManager", "scenes/boot/BootContext", "scenes/boot/Lifecycle",
        };

        private static readonly string[] tower =
        {
            "scenes/EventSystem", "scenes/MenuScreens", "scenes/tower/TutorialScreens", "scenes/tower/Tower", "scenes/tower/TutorialContext",
        };

        /// <summary>
        /// Registers the "tower" scene that Lifecycle loads, and builds the boot scene, the first
        /// scene of the build.
        /// </summary>
        public static void Start()
        {
            EngineLoop.RegisterScene("tower", () => build(tower));
            build(boot);
        }

        private static void build(string[] _objects)
        {
            foreach (string path in _objects)
            {
                GameObject prefab = Resources.Load<GameObject>(path);
                GameObject obj = Object.Instantiate(prefab);
                obj.name = prefab.name;
            }
        }
    }
}
