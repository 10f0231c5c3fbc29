/*
 * Works out the UI language once, keeps it in static state, and lets it be changed while the game
 * runs. The first read of Language maps Application.systemLanguage through a lookup table, falling
 * back to EN. If lang.dat exists in the persistent data path, the single byte read from it
 * replaces that result, and the outcome is cached. SetLanguage writes the chosen value as one
 * byte, updates the cache and raises LanguageChanged so that subscribers can redraw their text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace aldetor
{
    public class LanguageManager
    {
        public static event Action LanguageChanged;

        /// <summary>
        /// System languages that have no key here resolve to EN in getLanguage.
        /// </summary>
        private static Dictionary<SystemLanguage, SupportedLanguages> languageLUT;

        /// <summary>
        /// Once this is true, getLanguage returns the cached value without reading the system
        /// language or the file again. SetLanguage sets it as well, so a language set at runtime is
        /// never replaced by detection.
        /// </summary>
        private static bool languageDetected;
        private static SupportedLanguages currentLanguage;

        static LanguageManager()
        {
            languageLUT = new Dictionary<SystemLanguage, SupportedLanguages>();
            languageLUT.Add(SystemLanguage.English, SupportedLanguages.EN);
            languageLUT.Add(SystemLanguage.German, SupportedLanguages.DE);
            languageLUT.Add(SystemLanguage.French, SupportedLanguages.FR);
            languageLUT.Add(SystemLanguage.Italian, SupportedLanguages.IT);
            languageLUT.Add(SystemLanguage.Spanish, SupportedLanguages.ES_ES);
            languageLUT.Add(SystemLanguage.Russian, SupportedLanguages.RU);
            languageLUT.Add(SystemLanguage.Portuguese, SupportedLanguages.PT_BR);
        }

        private static string getFileName()
        {
            return Application.persistentDataPath + "/lang.dat";
        }

        private static SupportedLanguages getLanguage()
        {
            if (languageDetected)
                return currentLanguage;
            
            SystemLanguage __system = Application.systemLanguage;
            if (languageLUT.ContainsKey(__system))
            {
                currentLanguage = languageLUT[__system];
            }
            else
            {
                currentLanguage = SupportedLanguages.EN;
            }

            // Exists local saved language?
            string __filename = getFileName();
            // A saved choice takes precedence over the detected system language.
            if (File.Exists(__filename))
            {
                FileStream __file = File.OpenRead(__filename);
                if (__file.CanRead)
                {
                    // The file holds the enum's numeric value in a single byte, so only values
                    // from 0 to 255 can be stored and read back.
                    currentLanguage = (SupportedLanguages)__file.ReadByte();
                }
                __file.Close();
            }

            languageDetected = true;
            return currentLanguage;
        }
        
        public static void SetLanguage(SupportedLanguages _lang)
        {
            // OpenWrite writes from the start of the file without truncating it. Only the first
            // byte is ever read back, so writing that byte is enough.
            FileStream __file = File.OpenWrite(getFileName());
            __file.WriteByte((byte)_lang);
            __file.Close();
            currentLanguage = _lang;
            languageDetected = true;

            // The check is needed because the event is null when it has no subscribers.
            if (LanguageChanged != null)
                LanguageChanged();
        }
       
        public static SupportedLanguages Language { get { return getLanguage(); } }
    }
}
