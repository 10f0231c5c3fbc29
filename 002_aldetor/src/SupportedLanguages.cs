/*
 * Lists the languages the client supports; regional variants carry a country suffix.
 */
using UnityEngine;

namespace aldetor {
    /// <summary>
    /// Represents available languages.
    /// </summary>
    public enum SupportedLanguages {
        EN, 
        DE,
        FR, 
        IT,
        ES_ES,
        RU,
        PT_BR
    }

}
