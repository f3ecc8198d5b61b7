/*
 * Tags UI Text components with a localization id and fills their text from a localizer.
 * SceneTextLocalizer gathers every loaded tag, including inactive ones, and Localize sets each
 * paired Text to the localizer's value for its tag's id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FENBENOR
{
    [RequireComponent(typeof(Text))]
    public class TextLocalizerTag : MonoBehaviour
    {
        [SerializeField]
        public string Id;
    }

    public class TextLocalizer
    {
        private struct TextAndTag { public Text Text; public TextLocalizerTag Tag; }

        private IEnumerable<TextAndTag> _items;

        public TextLocalizer(IEnumerable<TextLocalizerTag> toLocalize)
        {
            // Select is lazy, so the pairs and their GetComponent calls are rebuilt on each
            // Localize.
            _items = toLocalize.Select(x => new TextAndTag() { Tag = x, Text = x.GetComponent<Text>() });
        }

        public static TextLocalizer SceneTextLocalizer()
        {
            var toLocalize = Resources.FindObjectsOfTypeAll<TextLocalizerTag>();
            return new TextLocalizer(toLocalize);
        }

        public void Localize(ILocalizer localizer)
        {
            foreach (var item in _items)
            {
                item.Text.text = localizer.Get(item.Tag.Id);
            }
        }
    }
}
