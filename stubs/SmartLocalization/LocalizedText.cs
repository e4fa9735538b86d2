// Stand-in for SmartLocalization's LocalizedText: writes its key's text into textObject on Start
// and whenever the language changes while it is enabled.
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    public class LocalizedText : MonoBehaviour
    {
        public string localizedKey;
        public Text textObject;

        void OnEnable()
        {
            LanguageManager.Instance.OnChangeLanguage += write;
        }

        void OnDisable()
        {
            LanguageManager.Instance.OnChangeLanguage -= write;
        }

        void Start()
        {
            write();
        }

        void write()
        {
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    }
}
