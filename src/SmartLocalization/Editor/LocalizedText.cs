using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace SmartLocalization.Editor
{
	/// <summary>
	/// Localized text componetnt
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class LocalizedText : MonoBehaviour
	{
        /// <summary>
        /// Cached gameobject text to display localized text accordingly.
        /// </summary>
        Text textObject;

		/// <summary>
		/// Key to localized asset. 
		/// </summary>
		public string localizedKey = "INSERT_KEY_HERE";
		
		/// <summary>
		/// Caches text object when component starts.
		/// </summary>
		void Start()
		{
			// RequireComponent guarantees the Text read here.
			textObject = GetComponent<Text>();

			//Add a change language delegate to the language manager so that when the language changes, the text on this object changes too
			LanguageManager languageManager = LanguageManager.Instance;
			// Removed again in OnDestroy, so a destroyed label stops getting language changes.
			languageManager.OnChangeLanguage += OnChangeLanguage;

			//Call OnChangeLanguage to initialize the text in this object
			OnChangeLanguage(languageManager);
		}

		/// <summary>
		/// Removes OnChangeLanguage from LanguageManager
		/// </summary>
		void OnDestroy()
		{
			// Instance is only touched when a manager already exists.
			if(LanguageManager.HasInstance)
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}

        /// <summary>
        /// OnChangeLanguage console listener.
        /// </summary>
        /// <param name="languageManager">LanguageManager</param>
		void OnChangeLanguage(LanguageManager languageManager)
		{
            // Reads from LanguageManager.Instance, not from the manager passed in.
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
