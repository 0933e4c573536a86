/*
 * Tests the game's localization. GameLocalization.Localize looks keys up in the chosen language,
 * and ChangeLanguage raises OnLocalizationChanged. Every language file loaded from Resources must
 * cover the English keys and the keys the definitions name. A LocalizedLabel rewrites its
 * TextMeshPro text when the language changes. Tests that switch language put English back in a
 * finally block, because the chosen language is shared state that later tests would otherwise
 * inherit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ConcreteSharedLogic.src.Items;
using Localization;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Xunit;
using Language = GameLocalization.LanguageType;

namespace Tests.Settings
{
    public class LocalizationTests
    {
        // A key gives the text of the chosen language; a change of language is announced.
        [Fact]
        public void Localize_GivesTheTextOfTheChosenLanguage_AndAChangeIsAnnounced()
        {
            using (new World())
            {
                // Counts the raised events. Two language changes must give exactly two, so an
                // extra or a missing announcement fails the test.
                var changes = 0;
                Action onChanged = () => changes++;
                GameLocalization.OnLocalizationChanged += onChanged;
                try
                {
                    GameLocalization.ChangeLanguage(Language.ru);
                    Assert.Equal("ОК", GameLocalization.Localize("ok_key"));
                    GameLocalization.ChangeLanguage(Language.en);
                    Assert.Equal("OK", GameLocalization.Localize("ok_key"));
                    Assert.Equal(2, changes);
                }
                finally
                {
                    // Unsubscribing keeps later tests from bumping this counter, and English is
                    // restored so they start from the default.
                    GameLocalization.OnLocalizationChanged -= onChanged;
                    GameLocalization.ChangeLanguage(Language.en);
                }
            }
        }

        [Fact]
        public void Localize_GivesTheKeyItselfWhenTheLanguageHasNoText()
        {
            using (new World())
            {
                GameLocalization.ChangeLanguage(Language.en);
                // A missing key falls back to the key string itself, so the result is compared
                // with the argument.
                Assert.Equal("no_such_key_anywhere", GameLocalization.Localize("no_such_key_anywhere"));
            }
        }

        // Every language has a text for each key of the English file and each key the definitions give, with the same
        // placeholders; Spanish and Portuguese are not English.
        [Fact]
        public void EveryLanguage_HasATextForEveryKey_WithTheSamePlaceholders()
        {
            var english = Texts(Language.en);
            // Gathers every key that must be translated: the English file's keys, the keys
            // Definitions reports, each quest condition's info and help keys, and each shop
            // resource's id-derived name, description and special offer keys. Duplicates are
            // harmless because each key is only asked for a text.
            var keys = english.Keys.Concat(Definitions.GetAllLocalizeKeys())
                .Concat(Definitions.GetAll<QuestConditionsConfig>().SelectMany(c => new[] { c.ConditionInfo, c.ConditionHelpInfo }))
                .Concat(Definitions.GetAll<ShopResource>().SelectMany(r => new[] { r.id + "_nameKey", r.id + "_descriptionKey", r.SpecialOffer + "_key" }))
                .ToList();
            // Loops over every value of the language enum, so each enum member needs a matching
            // file under Resources.
            foreach (Language language in Enum.GetValues(typeof(Language)))
            {
                var texts = Texts(language);
                // GetValueOrDefault gives null for an absent key, so a missing key and an empty
                // text both fail here.
                Assert.DoesNotContain(keys, key => string.IsNullOrEmpty(texts.GetValueOrDefault(key)));
                // Only English keys are compared. texts[key] would throw for an absent key, but
                // the assertion above already rules that out.
                Assert.DoesNotContain(english.Keys, key => Placeholders(texts[key]) != Placeholders(english[key]));
                // The new_level text must equal the English one exactly when the language is
                // English, which catches a file left untranslated.
                Assert.Equal(language == Language.en, texts["new_level"] == english["new_level"]);
            }
        }

        private static Dictionary<string, string> Texts(Language language)
        {
            // Reads the JSON dictionary stored as a TextAsset at Localization/ followed by the
            // enum name, e.g. Localization/ru.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Localization/" + language).text);
        }

        private static string Placeholders(string text)
        {
            // Reduces a text to its sorted, space-joined single-digit placeholders and escaped
            // line breaks. Word order may differ between languages, but the set must match: texts
            // with {1} before {0} and {0} before {1} give the same string.
            return string.Join(" ", Regex.Matches(text, @"\{\d\}|\\n").Select(match => match.Value).OrderBy(value => value));
        }

        // A label's text is its key; it shows the localized text and follows a change of language.
        [Fact]
        public void LocalizedLabel_ShowsTheTextOfItsKey_WithLineBreaks_AndFollowsTheLanguage()
        {
            using (new World())
            {
                try
                {
                    GameLocalization.ChangeLanguage(Language.en);
                    // The label starts out holding the key, which LocalizedLabel reads as what to
                    // localize.
                    var label = new GameObject("label", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                    label.text = "you_have_key";
                    label.gameObject.AddComponent<LocalizedLabel>();
                    // One frame lets the added component start up and replace the key.
                    World.Frames(1);
                    // The literal backslash-n in the localized text becomes a real line break on
                    // the label.
                    Assert.Equal("You have {0} coins.\nBuy {1} coins?", label.text);

                    GameLocalization.ChangeLanguage(Language.ru);
                    // No frame passes after the change, so the label updates on the change event
                    // itself.
                    Assert.Equal(GameLocalization.Localize("you_have_key").Replace("\\n", "\n"), label.text);
                    Assert.StartsWith("У вас", label.text);
                }
                finally
                {
                    GameLocalization.ChangeLanguage(Language.en);
                }
            }
        }
    }
}
