/*
 * Lets the player pick a language. ChangeLanguage asks the localizer to switch locale, and its
 * callback relocalizes the texts, shows the language's display name and pops this screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave
{
    public class LocalizationScreen : MonoBehaviour, FENBENOR.IScreen
    {
        [Atlas.Dependency] private FENBENOR.ScreenStack _screenStack;
        [Atlas.Dependency] private FENBENOR.ILocalizer _localizer;
        [Atlas.Dependency] private FENBENOR.TextLocalizer _textLocalizer;

        [SerializeField] private Text _selectedLanguage;

        private Dictionary<string, string> _languages;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
            // Maps each locale code to the name shown in _selectedLanguage. A locale missing from
            // this table makes the indexer in LanguageChanged throw KeyNotFoundException.
            _languages = new Dictionary<string, string>();
            _languages.Add("en-US", "ENGLISH");
            _languages.Add("fr", "FRENCH");
            _languages.Add("es", "SPANISH");
            _languages.Add("it", "ITALIAN");
            _languages.Add("de", "GERMAN");
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            BecameVisible();
        }

        public void BecameVisible()
        {
            this.gameObject.SetActive(true);
        }

        public void RemovedFromStack()
        {
            BecameHidden();
        }

        public void BecameHidden()
        {
            this.gameObject.SetActive(false);
        }

        public void ChangeLanguage(string locale)
        {
            _localizer.SetLocale(locale, LanguageChanged);
        }

        private void LanguageChanged(string locale)
        {
            // Texts are relocalized only after the localizer reports the switch through this
            // callback, so they use the new locale's strings.
            _textLocalizer.Localize(_localizer);
            _selectedLanguage.text = _languages[locale];

            _screenStack.Pop();
        }

        public void BackButtonHandler()
        {
            _screenStack.Pop();
        }
    }
}
