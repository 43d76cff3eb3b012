/*
 * A single MonoBehaviour kept across scene loads picks the game's language once per process and
 * wraps SmartLocalization text lookup. On the first Start it reads the saved language code. If
 * none is saved it tries the device culture, then that culture's first two letters, then "en", and
 * stores the result. The chosen code is applied to LanguageManager.Instance and also set as its
 * default language. The static GetText overloads fetch a key's value, apply optional string.Format
 * arguments, and return marker strings for absent keys or empty translations.
 */
using System;
using SmartLocalization;
using UnityEngine;

namespace Bellaria.Localization {

    public class BellariaLanguageManager : MonoBehaviour {

        /// <summary>
        /// Static, so setup runs once per process even if another copy of this component starts
        /// later in a new scene.
        /// </summary>
        private static bool initialized = false;

        private LanguageManager languageManager;

        private void Awake() {
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// Saved in PlayerPrefs under "LANGUAGE". An empty string means nothing was saved yet,
        /// which Start treats as "detect from the device".
        /// </summary>
        public static string CurrentLanguage {
            get {
                return PlayerPrefs.GetString("LANGUAGE", string.Empty);
            }
            set {
                PlayerPrefs.SetString("LANGUAGE", value);
            }
        }

        // Initialization
        void Start() {
            if (!initialized) {
                languageManager = LanguageManager.Instance;
                // Parenting the localization manager under this persistent object makes it survive
                // scene loads along with it.
                languageManager.transform.parent = this.gameObject.transform;

                // The flag is set before any language work, so a failure below does not cause a
                // second attempt from another instance.
                initialized = true;

                //Init new language
                string language = CurrentLanguage;

                //Check if no language is set (empty)
                //Then lets detect and set language from device
                if (string.IsNullOrEmpty(language)) {
                    var cultureInfo = LanguageManager.Instance.GetDeviceCultureIfSupported();
                    if (cultureInfo != null) {
                        if (languageManager.IsCultureSupported(cultureInfo.languageCode)) {
                            Debug.Log("Detected language: " + cultureInfo.languageCode);
                            language = cultureInfo.languageCode;
                        } else {
                            // Falls back to the first two letters of the culture code, so an
                            // unsupported "pt-BR" tries "pt" before defaulting to "en".
                            var newLangCode = cultureInfo.languageCode.Substring(0, 2);
                            if (!string.IsNullOrEmpty(newLangCode)) {
                                if (languageManager.IsCultureSupported(newLangCode)) {
                                    language = newLangCode;
                                } else {
                                    Debug.Log("Didn't detect language, defaulting en");
                                    language = "en";
                                }
                            } else {
                                Debug.Log("Didn't detect language, defaulting en");
                                language = "en";
                            }
                        }
                    } else {
                        //Default to EN
                        Debug.Log("cultureInfo was null, defaulting en");
                        language = "en";
                    }
                    // Saving the detected code means later launches skip detection and go straight
                    // to ChangeLanguage.
                    CurrentLanguage = language;
                }

                try {
                    languageManager.ChangeLanguage(CurrentLanguage);
                } catch (Exception e) {
                    Debug.Log("Something went wrong while setting default language: " + e.Message);
                    Debug.Log("Setting EN");
                    languageManager.ChangeLanguage("en");
                    CurrentLanguage = "en";
                }

                // Set default language
                LanguageManager.Instance.defaultLanguage = CurrentLanguage;
            }
        }

        /// <summary>
        /// Saves the choice, makes it the default and applies it right away, so it also holds on
        /// the next launch.
        /// </summary>
        public static void ChangeLanguage(string language) {
            CurrentLanguage = language;
            LanguageManager.Instance.defaultLanguage = language;
            LanguageManager.Instance.ChangeLanguage(language);
        }

        public static string GetText(string key) {
            // Passes null parameters, so no formatting happens and any braces in the text are
            // returned as written.
            return GetText(key, false, null, null);
        }

        public static string GetText(string key, params object[] parameters) {
            return GetText(key, false, null, parameters);
        }

        /// <summary>
        /// A null manager falls back to LanguageManager.Instance. Upper-casing happens before
        /// formatting, so inserted arguments keep their own case. A null value gives "MISSING_KEY_"
        /// plus the key, an empty value gives "MISSING_TRANSLATION_" plus the key; for example, an
        /// absent key "menu.play" returns "MISSING_KEY_menu.play".
        /// </summary>
        private static string GetText(string key, bool UpperCase, LanguageManager latestLanguageManager, params object[] parameters) {
            if (latestLanguageManager == null) {
                latestLanguageManager = LanguageManager.Instance;
            }

            string value = latestLanguageManager.GetTextValue(key);

            // return the value for the key
            if (!string.IsNullOrEmpty(value)) {
                value = UpperCase ? value.ToUpper() : value;
                if (parameters != null && parameters.Length > 0) {
                    try {
                        value = string.Format(value, parameters);
                    } catch (FormatException e) {
                        // The caught exception is replaced by a new FormatException carrying only
                        // its message.
                        throw new FormatException(e.Message);
                    }
                }
            } else if (value == null) {
                value = "MISSING_KEY_" + key;
            } else if (value == string.Empty) {
                value = "MISSING_TRANSLATION_" + key;
            }

            return value;
        }
    }
}
