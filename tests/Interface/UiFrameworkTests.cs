/*
 * Exercises the SimpleUI screen manager and a few small UI helpers. It covers screen creation,
 * sibling order, hiding, closing and destroying, and the error for a screen type with no prefab
 * under UI/. It also follows the yes/no dialog's slide along its curve and its button actions. The
 * remaining tests cover the modal blocker's hole, cached number strings, the version label and a
 * dropdown list scrolled to its selection.
 */
using System;
using System.Collections.Generic;
using SimpleUI;
using SimpleUI.HintShower;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Interface
{
    public class UiFrameworkTests
    {
        /// <summary>
        /// Shorthand for the SimpleUI singleton that all tests here use.
        /// </summary>
        private static SimpleUI.SimpleUI Ui => SimpleUI.SimpleUI.Instance;

        // Screens are made once from Resources/UI, shown on top, hidden, closed and destroyed.
        [Fact]
        public void SimpleUI_ShowsEachScreenOnTop_AndHidesClosesAndDestroysThem()
        {
            using (new World())
            {
                Ui.Show<HintView>();
                // WaitingPopUp is shown last, so it ends up as the last active sibling on the
                // canvas.
                Ui.Show<WaitingPopUp>();
                var hint = Ui.Get<HintView>();
                // GetOrCreate returns the existing instance rather than building a second copy.
                Assert.Same(hint, Ui.GetOrCreate<HintView>());
                Assert.Same(Ui.GetCanvas().transform, hint.transform.parent);
                Assert.True(Ui.IsLastActiveSibling<WaitingPopUp>());
                Assert.False(Ui.IsLastActiveSibling<HintView>());

                // Showing an already shown screen moves it back on top. Hiding it returns the top
                // to WaitingPopUp.
                Ui.Show<HintView>();
                Assert.True(Ui.IsLastActiveSibling<HintView>());
                Ui.Hide<HintView>();
                Assert.True(Ui.IsLastActiveSibling<WaitingPopUp>());

                Ui.CloseAll();
                Assert.False(Ui.IsActiveAny());
                Ui.Destroy<HintView>();
                // Unity destroys objects at the end of the frame, so one frame passes before
                // checking. After that Get returns null and the old reference compares equal to
                // null.
                World.Frames(1);
                Assert.Null(Ui.Get<HintView>());
                Assert.True(hint == null);
                Assert.NotNull(Ui.GetOrCreate<HintView>());
                // SettingsUI was never shown, so it is not the last active sibling.
                Assert.False(Ui.IsLastActiveSibling<SettingsUI>());
            }
        }

        [Fact]
        public void SimpleUI_RefusesAScreenWithNoPrefab()
        {
            using (new World())
            {
                var error = Assert.Throws<Exception>(() => Ui.Show<SimpleUI.SimpleUI>());
                // The message holds the resource path built as "UI/" plus the type name; SimpleUI
                // itself has no prefab there.
                Assert.Equal("try to load null UI/SimpleUI", error.Message);
            }
        }

        // Popups and the yes/no dialog: the panel slides in along its curve; a button closes it and runs its action.
        [Fact]
        public void YesNoDialog_SlidesIn_AndAButtonSlidesItOutAndRunsItsAction()
        {
            using (new World())
            {
                var answers = new List<string>();
                YesNoDialog.Show("Quit?", "Really quit?", "Yes", () => answers.Add("yes"), "No", () => answers.Add("no"));
                var dialog = Ui.Get<YesNoDialog>();
                var panel = Fields.Child<RectTransform>(dialog, "Panel");
                Assert.Equal("Quit?", Fields.Get<TextMeshProUGUI>(dialog, "_title").text);
                Assert.Equal("No", Fields.Get<TextMeshProUGUI>(dialog, "_button2Text").text);

                World.Frames(3);
                // Halfway (0.1 of 0.2 s) on the curve HidePos (0, -1500), BetweenPos (0, 100), ShowPos (0, 0).
                Assert.Equal(-325f, panel.anchoredPosition.y, 0);
                World.Frames(5);
                Assert.Equal(Vector2.zero, panel.anchoredPosition);

                // The "No" action runs at once on the click, before the slide-out. Eight frames
                // later the panel is back at HidePos and inactive.
                Fields.Child<Button>(dialog, "Button2").onClick.Invoke();
                Assert.Equal(new[] { "no" }, answers);
                World.Frames(8);
                Assert.Equal(new Vector2(0f, -1500f), panel.anchoredPosition);
                Assert.False(dialog.gameObject.activeSelf);

                // The same dialog instance is reused. Given only one button, it hides Button2.
                YesNoDialog.Show("Note", "Saved", "OK");
                Assert.True(dialog.gameObject.activeSelf);
                Assert.False(Fields.Child<Button>(dialog, "Button2").gameObject.activeSelf);
            }
        }

        // The modal blocker: a hole over the one control the tutorial lets the player use.
        [Fact]
        public void ModalBlocker_OpensItsHoleOverTheGivenControl()
        {
            using (new World())
            {
                var control = new GameObject("control", typeof(RectTransform)).GetComponent<RectTransform>();
                control.sizeDelta = new Vector2(200f, 100f);
                control.position = new Vector3(300f, 200f, 0f);

                // ActivateHole is called on the instance before Show.
                Ui.GetOrCreate<ModalBlockerUI>().ActivateHole(control, 1.5f);
                Ui.Show<ModalBlockerUI>();

                var blocker = Ui.Get<ModalBlockerUI>();
                var hole = Fields.Get<GameObject>(blocker, "_hole");
                var material = Fields.Get<Material>(blocker, "_mat");
                Assert.True(hole.activeSelf);
                Assert.Equal(control.position, hole.transform.position);
                // 300 matches 1.5 times the control's 200 width, and both shader values get it.
                Assert.Equal(300f, material.GetFloat("_Radius"));
                Assert.Equal(300f, material.GetFloat("_ToAlphaLength"));
            }
        }

        // Counters reuse one string per number.
        [Fact]
        public void IntToStringCacher_GivesTheNumberAsText_CachedAndTruncatedForFloats()
        {
            // These calls need no World, since they go to a static cache only.
            Assert.Equal("42", IntToStringCacher.GetString(42));
            Assert.Equal("1234", IntToStringCacher.GetString(1234));
            // Repeated calls for one number return the very same string instance.
            Assert.Same(IntToStringCacher.GetString(1234), IntToStringCacher.GetString(1234));
            // A float is truncated toward zero, so 7.9 gives "7", not rounded to "8".
            Assert.Equal("7", IntToStringCacher.GetString(7.9f));
            Assert.Equal("-3", IntToStringCacher.GetString(-3));
        }

        // The version label.
        [Fact]
        public void AppInfo_ShowsTheVersionAndTheDevice()
        {
            using (new World())
            {
                var label = new GameObject("version", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                // The label is injected into AppInfo's _text field. After one frame the text is
                // built from Application.version and SystemInfo.deviceModel.
                Fields.Add<AppInfo>("info", "_text", label);
                World.Frames(1);

                Assert.Equal("V." + Application.version + "(" + SystemInfo.deviceModel + ")", label.text);
            }
        }

        // The list of an opened dropdown scrolls to the selected option one frame later.
        [Fact]
        public void ScrollRectMover_ScrollsTheOpenedListToTheSelectedOption()
        {
            using (new World())
            {
                var dropdown = new GameObject("Language", typeof(RectTransform), typeof(Dropdown)).GetComponent<Dropdown>();
                dropdown.AddOptions(new List<Dropdown.OptionData> { new Dropdown.OptionData(), new Dropdown.OptionData(), new Dropdown.OptionData(), new Dropdown.OptionData() });
                dropdown.value = 2;
                var list = new GameObject("Dropdown List", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
                list.transform.SetParent(dropdown.transform);
                // The list starts at the top (1) so the move is visible. The mover is added only
                // after the list is parented under the dropdown.
                list.verticalNormalizedPosition = 1f;
                list.gameObject.AddComponent<ScrollRectMover>();

                World.Frames(2);
                // With option 2 of 4 selected, 0.5 equals 1 - 2/4.
                Assert.Equal(0.5f, list.verticalNormalizedPosition);
            }
        }
    }
}
