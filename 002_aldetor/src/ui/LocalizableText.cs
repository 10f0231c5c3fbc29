/*
 * A Unity Text component that takes its content from a LocalizableTextProperty and refreshes when
 * LanguageManager raises LanguageChanged. The SetText overloads fill the placeholders ##1## to
 * ##4## in the localized template. They also remember the arguments and which overload was used,
 * so a language change can repeat the same substitution against the new language's template. Awake
 * sets the initial text and subscribes to the event, and OnDestroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using aldetor.config;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui
{
    public class LocalizableText : Text
    {
        public LocalizableText()
        {
        }
        
        [ContextMenu("Convert to Unity Text")]
        public void ConvertToText()
        {
        }

        #region Unity Editor

        public LocalizableTextProperty LocalizedText = new LocalizableTextProperty();

        private string getLocalizedText()
        {
            return LocalizedText.LocalizedText;
        }
        

        
        public void SetDefaultLocalizedText(string _text)
        {

        }

        #endregion
        
        #region Text Replacement/Caching

        /// <summary>
        /// Records which SetText overload ran last, so onLanguageChanged can call it again with the
        /// cached arguments.
        /// </summary>
        public enum CachedDataType
        {
            none,
            int1,
            int2,
            string1,
            string2,
            string3,
            string4,
        }
            
        /// <summary>
        /// Stays at none until a SetText overload runs; until then a language change shows the
        /// plain localized text.
        /// </summary>
        private CachedDataType cachedData;
        private List<int> intCache = new List<int>();
        private List<string> stringCache = new List<string>();

        #endregion
        
        protected override void Awake()
        {
            base.Awake();
            // This replaces whatever text the component held with the localized text for the
            // current language.
            this.text = this.getLocalizedText();
            LanguageManager.LanguageChanged += this.onLanguageChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            LanguageManager.LanguageChanged -= this.onLanguageChanged;
        }

        /// <summary>
        /// Example: after SetText(5), cachedData is int1 and intCache holds 5. A language change
        /// calls SetText(5) again, which puts 5 into ##1## of the new language's template.
        /// </summary>
        private void onLanguageChanged()
        {
            switch (this.cachedData)
            {
                case CachedDataType.none:          this.text = this.getLocalizedText(); break;
                case CachedDataType.int1:          this.SetText(this.intCache[0]); break;
                case CachedDataType.int2:          this.SetText(this.intCache[0], this.intCache[1]); break;
                case CachedDataType.string1:       this.SetText(this.stringCache[0]); break;
                case CachedDataType.string2:       this.SetText(this.stringCache[0], this.stringCache[1]); break;
                case CachedDataType.string3:       this.SetText(this.stringCache[0], this.stringCache[1], this.stringCache[2]); break;
                case CachedDataType.string4:       this.SetText(this.stringCache[0], this.stringCache[1], this.stringCache[2], this.stringCache[3]); break;
            };
        }

        private void setTextInternal(string _text)
        {
            this.text = _text;
        }
        
        public void SetText(int _val)
        {
            this.cachedData = CachedDataType.int1;
            this.intCache.Clear();
            this.intCache.Add(_val);
            
            // When the template contains no ##1##, Replace returns it unchanged.
            this.setTextInternal(this.getLocalizedText().Replace("##1##", _val.ToString()));
        }
        
        public void SetText(string _text)
        {
            this.cachedData = CachedDataType.string1;
            this.stringCache.Clear();
            this.stringCache.Add(_text);
            
            this.setTextInternal(this.getLocalizedText().Replace("##1##", _text));
        }

        public void SetText(int _v1, int _v2)
        {
            this.cachedData = CachedDataType.int2;
            this.intCache.Clear();
            this.intCache.Add(_v1);
            this.intCache.Add(_v2);

            // The string overload called here overwrites cachedData with string2 and stores the
            // two numbers as strings. A later language change therefore replays through the string
            // path and gives the same output.
            this.SetText(_v1.ToString(), _v2.ToString());
        }
        
        public void SetText(string _text1, string _text2)
        {
            this.cachedData = CachedDataType.string2;
            this.stringCache.Clear();
            this.stringCache.Add(_text1);
            this.stringCache.Add(_text2);

            // The replacements run in order. If _text1 itself contains "##2##", that occurrence is
            // also replaced by _text2.
            this.setTextInternal(this.getLocalizedText().Replace("##1##", _text1).Replace("##2##", _text2));
        }

        public void SetText(string _text1, string _text2, string _text3)
        {
            this.cachedData = CachedDataType.string3;
            this.stringCache.Clear();
            this.stringCache.Add(_text1);
            this.stringCache.Add(_text2);
            this.stringCache.Add(_text3);
                
            this.setTextInternal(this.getLocalizedText().Replace("##1##", _text1).Replace("##2##", _text2).Replace("##3##", _text3));
        }

        public void SetText(string _text1, string _text2, string _text3, string _text4)
        {
            this.cachedData = CachedDataType.string4;
            this.stringCache.Clear();
            this.stringCache.Add(_text1);
            this.stringCache.Add(_text2);
            this.stringCache.Add(_text3);
            this.stringCache.Add(_text4);
                
            this.setTextInternal(this.getLocalizedText().Replace("##1##", _text1).Replace("##2##", _text2).Replace("##3##", _text3).Replace("##4##", _text4));
        }
    }
}
