/*
 * A serializable localisation record. It holds an id tied to an owning asset GUID and an array of
 * texts indexed by the numeric value of SupportedLanguages. EnsureId and RegenerateId manage the
 * id, and AddText grows the array as needed. LocalizedText reads the entry for LanguageManager's
 * current language and falls back to English when that entry is empty.
 */
using System;
using UnityEngine;

namespace aldetor.config
{
    [Serializable]
    public class LocalizableTextProperty
    {
        [SerializeField] private string id;
        [SerializeField] private string assetGuid;
        
        public bool DontExport;
        public string[] Texts;
        public int DataVersion;

        public string GetId()
        {
            return this.id;
        }

        /// <summary>
        /// When the stored asset GUID differs from _guid, the id is cleared and a new one is
        /// created. The method returns true only when it created a new id, which tells the caller
        /// the object needs saving.
        /// </summary>
        public bool EnsureId(string _guid)
        {
            bool __needSave = false;
            if (this.assetGuid != _guid)
            {
                this.assetGuid = _guid;
                this.id = null;
            }

            if (string.IsNullOrEmpty(this.id))
            {
                Guid __guid = Guid.NewGuid();
                this.id = __guid.ToString();
                __needSave = true;
            }

            return __needSave;
        }

        /// <summary>
        /// Unlike EnsureId, this always creates a fresh id and always returns true.
        /// </summary>
        public bool RegenerateId(string _guid)
        {
            this.assetGuid = _guid;
            Guid __guid = Guid.NewGuid();
            this.id = __guid.ToString();
            
            return true;
        }

        /// <summary>
        /// Example: with Texts of length 2 and a language whose value is 4, a new array of 5 is
        /// made, entries 0 and 1 are copied, entries 2 and 3 are set to empty, and entry 4 receives
        /// _text.
        /// </summary>
        public void AddText(SupportedLanguages _language, string _text)
        {
            var index = (int)_language;

            if (this.Texts == null)
            {
                // A new array has length index + 1, so the resize check below is false and the
                // text goes straight in.
                this.Texts = new string[index + 1];
            }
            
            if (this.Texts.Length <= (int)_language)
            {
                var newTexts = new string[index + 1];
                for (int i = 0; i <= index; i++)
                {
                    if (i < this.Texts.Length)
                    {
                        newTexts[i] = this.Texts[i];
                    }
                    else
                    {
                        newTexts[i] = string.Empty;
                    }
                }

                this.Texts = newTexts;
            }
            
            this.Texts[index] = _text;
        }
        
        public string GetText(SupportedLanguages _language)
        {
            var index = (int)_language;

            // A missing array or an index past the end gives an empty string, which LocalizedText
            // treats as missing.
            if (this.Texts != null && index < this.Texts.Length)
            {
                return this.Texts[index];
            }
            
            return string.Empty;
        }

        #region Unity
        
        public string LocalizedText
        { 
            get
            {
                var langauge = LanguageManager.Language;
                var text = this.GetText(langauge);
                
                // Example: when German is active and its entry is empty, the English text is
                // returned. When English is active, no further fallback is tried.
                if (string.IsNullOrEmpty(text) && langauge != SupportedLanguages.EN)
                    return this.GetText(SupportedLanguages.EN);
                return text;
            }
        }

        #endregion
    }
}
