/*
 * A ScriptableObject asset that holds a build hash string and is created from the AldeTor asset
 * menu.
 */
using UnityEngine;

namespace aldetor.firebuild
{
    [CreateAssetMenu(menuName="AldeTor/Client Build Config")]
    public class ClientBuildConfig : ScriptableObject
    {
        public string BuildHash;
    }
}
