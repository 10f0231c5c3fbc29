/*
 * A ScriptableObject asset that stores a project id, bucket path and profile name, plus separate
 * define strings for local, debug, stable and release builds.
 */
using UnityEngine;

namespace aldetor.firebuild
{

    [CreateAssetMenu(menuName="AldeTor/Fire Build Config")]
    public class FireBuildConfig : ScriptableObject
    {
        public string ProjectId;
        public string S3BucketPath;
        public string AWSProfile;

        [Header("Defines")] 
        public string LocalDefines;
        public string DebugDefines;
        public string StableDefines;
        public string ReleaseDefines;
    }

}
