/*
 * A Unity asset, created from the asset menu, that holds the server base address and the endpoint
 * path strings BrabeMexUrlHelper builds on.
 */
using UnityEngine;

namespace aldetor.brabemex
{
    [CreateAssetMenu( menuName = "AldeTor/Micro Fire Config")]
    public class BrabeMexConfig : ScriptableObject {

        public string BaseURL;
        [Header("Endpoints")]
        public string Auth;
        public string GameDB;
        [Header("Admin Endpoints")]
        public string AdminUser;
        public string AdminGameDB;

    }
}
