// The framework's UI plumbing on the engine loop: the screen controller's queue with the cheat
// screens, back-button routing, localized texts, the object pool, the sanity check and the debug
// console; and two of the game's own UI parts.
using System.Collections.Generic;
using aldetor.cheats;
using aldetor.datatypes;
using aldetor.logging;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.ui;
using aldetor.util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace aldetor.tests
{
    public class ScreenTests : GameTest
    {
        /// <summary>
        /// The GameObject is created inactive so that Type is set before the controller's Awake and
        /// OnEnable run on activation. The frame then lets Start run before any screen is pushed.
        /// </summary>
        private static ScreenController makeMenu()
        {
            GameObject obj = new GameObject("Menu");
            obj.SetActive(false);
            ScreenController menu = obj.AddComponent<ScreenController>();
            menu.Type = AbstractScreenController.ScreenType.Menu;
            obj.SetActive(true);
            EngineLoop.Frame();
            return menu;
        }

        /// <summary>
        /// Reads the Button from a serialized field by reflection and fires its onClick directly,
        /// so no input or event system is needed.
        /// </summary>
        private static void tap(Component _screen, string _button)
        {
            ((Button)GetField(_screen, _button)).onClick.Invoke();
        }

        /// <summary>
        /// Reads a Text component from a serialized field by reflection and returns its current
        /// string.
        /// </summary>
        private static string text(Component _screen, string _label)
        {
            return ((Text)GetField(_screen, _label)).text;
        }

        [Fact]
        public void CheatScreenBrowsesACategoryConfirmsACheatAndShowsItsResult()
        {
            // Builds a two-level tree under the root: Credits holds one leaf, Add 100, whose
            // function returns the result string shown later.
            CheatManager.Instance.Root.AddCategory("Credits").AddCategory("Add 100").WithFn(() => "added 100");
            ScreenController menu = makeMenu();
            List<string> pushed = new List<string>();
            ScreenControllerEvents.Instance.SceenPushed += pushed.Add;
            CheatScreen.Config config = new CheatScreen.Config();
            // When the cheat screen is closed from its root, it pops itself off the menu. This is
            // why the count reaches 0 after the final back press.
            config.ClosedCallback = () => menu.PopScreen();

            menu.PushScreen(Resources.Load<CheatScreen>("cheats/CheatScreen"), config);
            CheatScreen screen = menu.GetComponentInChildren<CheatScreen>();
            // The root category is shown under the name ROOT before any browsing.
            Assert.Equal("ROOT", text(screen, "Name"));
            // The root's first entry is Credits, so tapping it replaces the list with Credits' own
            // entries.
            tap(screen.GetComponentInChildren<CheatEntryUI>(), "Button");
            Assert.Equal("Credits", text(screen, "Name"));
            CheatEntryUI entry = Assert.Single(screen.GetComponentsInChildren<CheatEntryUI>());
            Assert.Equal("Add 100", text(entry, "Text"));

            tap(entry, "Button");
            CheatConfirmVoidScreen confirm = menu.GetComponentInChildren<CheatConfirmVoidScreen>();
            // The confirm screen is pushed over the cheat screen, giving two screens.
            Assert.Equal(2, menu.ScreenCount);
            Assert.Equal("Add 100", text(confirm, "Name"));
            tap(confirm, "OKButton");
            CheatResultScreen result = menu.GetComponentInChildren<CheatResultScreen>();
            // The count stays at 2, so the confirm screen is gone by the time the result screen is
            // shown.
            Assert.Equal(2, menu.ScreenCount);
            Assert.Equal("added 100", text(result, "Result"));
            tap(result, "OKButton");
            // Closing the result screen leaves the cheat screen on top again.
            Assert.Equal(screen.GetScreenId(), menu.GetCurrentScreenId());

            // The back button inside the screen goes up one category, from Credits to ROOT.
            tap(screen, "BackButton");
            Assert.Equal("ROOT", text(screen, "Name"));
            // At ROOT, a back notify closes the screen through ClosedCallback. The frame is needed
            // because Unity destroys objects only at the end of a frame, and only then does the
            // destroyed screen compare equal to null.
            BackButtonStack.Instance.Notify();
            EngineLoop.Frame();
            Assert.Equal(0, menu.ScreenCount);
            Assert.True(screen == null);
            // The three pushes are the cheat, confirm and result screens.
            Assert.Equal(3, pushed.Count);

            CheatCategory toggle = CheatManager.Instance.Root.AddCategory("Toggle");
            // A function that takes a bool also marks the category as having a function.
            toggle.WithFn((bool _on) => _on ? "on" : "off");
            Assert.True(toggle.HasFunction);
        }

        [Fact]
        public void TheQueueSkipsARepeatedPushPopsInOrderAndCallsBack()
        {
            ScreenController menu = makeMenu();
            CheatResultScreen result = Resources.Load<CheatResultScreen>("cheats/CheatResult");
            CheatConfirmVoidScreen confirm = Resources.Load<CheatConfirmVoidScreen>("cheats/CheatConfirmVoid");
            List<string> popped = new List<string>();
            ScreenControllerEvents.Instance.ScreenPopped += popped.Add;

            menu.PushScreen(result, new CheatResultScreen.Config());
            menu.PushScreen(result, new CheatResultScreen.Config());
            // Pushing the same prefab again while it is already on the queue adds no second
            // screen.
            Assert.Equal(1, menu.ScreenCount);
            CheatConfirmVoidScreen.Config confirmConfig = new CheatConfirmVoidScreen.Config();
            // The confirm screen gets a category in its config, from which it takes its name as in
            // the cheat screen flow above.
            confirmConfig.category = new CheatCategory("Reset");
            menu.PushScreen(confirm, confirmConfig);
            Assert.Equal(confirm.GetScreenId(), menu.GetCurrentScreenId());

            bool poppedBack = false;
            menu.PopScreen(() => poppedBack = true);
            // The pop callback has already run when PopScreen returns.
            Assert.True(poppedBack);
            Assert.Equal(result.GetScreenId(), menu.GetCurrentScreenId());
            menu.PopAllScreens();
            Assert.Null(menu.GetCurrentScreenId());
            // The popped event fires newest first: confirm, then result.
            Assert.Equal(new[] { confirm.GetScreenId(), result.GetScreenId() }, popped);

            int closed = 0;
            TypedScreenConfig<bool> config = new TypedScreenConfig<bool>();
            config.ClosedCallback = _ok => closed++;
            // Calling the closed callback twice runs it only once, so closed ends at 1.
            config.CallClosedCallback(true);
            config.CallClosedCallback(true);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void TheBackButtonGoesToTheNewestScreenElseToTheContext()
        {
            List<string> calls = new List<string>();
            BackButtonStack stack = BackButtonStack.Instance;
            System.Action first = () => calls.Add("first");
            System.Action second = () => calls.Add("second");
            // A notify with nothing registered records no call.
            stack.Notify();
            stack.SetContextCallback(() => calls.Add("context"));
            stack.AddCallback(first);
            stack.AddCallback(second);
            stack.AddCallback(first);
            // The first notify reaches second. The repeated add of first therefore did not place
            // it above second.
            stack.Notify();
            stack.RemoveCallback(second);
            // With second already notified, removing it is harmless, and the next notify reaches
            // first.
            stack.Notify();
            stack.SetIgnoreBackButtonOnScreen(true);
            // While back presses on screens are ignored, the notify falls through to the context
            // callback.
            stack.Notify();
            stack.SetIgnoreBackButtonOnScreen(false);
            stack.SetContextCallback(() => calls.Add("new context"));
            // No screen callback is left, and the newer context callback replaced the old one, so
            // only "new context" is recorded.
            stack.Notify();

            Assert.Equal(new[] { "second", "first", "context", "new context" }, calls);
        }

        [Fact]
        public void LocalizedTextsFillTheirPlaceholdersInTheChosenLanguage()
        {
            GameObject obj = new GameObject("Label");
            // The label is configured while inactive so the texts are in place before it enables
            // and shows them.
            obj.SetActive(false);
            LocalizableText label = obj.AddComponent<LocalizableText>();
            label.LocalizedText.Texts = new[] { "Cost ##1## of ##2##", "Kosten ##1## von ##2##" };
            obj.SetActive(true);
            // Until values are set, the placeholders are shown unfilled.
            Assert.Equal("Cost ##1## of ##2##", label.text);

            // The arguments fill ##1## and ##2## in order: 5 and 10.
            label.SetText(5, 10);
            Assert.Equal("Cost 5 of 10", label.text);
            LanguageManager.SetLanguage(SupportedLanguages.DE);
            // Switching the language re-renders the label with the stored arguments in the second
            // text.
            Assert.Equal("Kosten 5 von 10", label.text);
            LanguageManager.SetLanguage(SupportedLanguages.FR);
            // FR has no entry in the array, and the label falls back to the first text.
            Assert.Equal("Cost 5 of 10", label.text);
            // The language is set back to EN, the state the label started in.
            LanguageManager.SetLanguage(SupportedLanguages.EN);
        }

        [Fact]
        public void TheCrewUnlockedScreenShowsTheFloorOfItsNewestConfig()
        {
            GameObject obj = new GameObject("FloorCrewUnlockedScreen");
            obj.SetActive(false);
            FloorCrewUnlockedScreen screen = obj.AddComponent<FloorCrewUnlockedScreen>();
            LocalizableText header = obj.AddComponent<LocalizableText>();
            header.LocalizedText.Texts = new[] { "Floor ##1##" };
            // One LocalizableText serves as both header and description, so header.text reflects
            // whichever of the two is written last.
            SetField(screen, "header", header);
            SetField(screen, "description", header);
            SetField(screen, "button", obj.AddComponent<StatefulButton>());
            obj.SetActive(true);

            screen.Init(new FloorCrewUnlockedScreen.Config { floorId = 1 });
            screen.OnShow(true);
            screen.Init(new FloorCrewUnlockedScreen.Config { floorId = 2 });
            screen.OnShow(false);
            // The second Init replaces the first config, and the header shows floor 2.
            Assert.Equal("Floor 2", header.text);
        }

        [Fact]
        public void TheArrowKeysScrollTheWayTheyPoint()
        {
            ArrowScroll scroll = new GameObject("Scroll").AddComponent<ArrowScroll>();
            scroll.scrollRect = scroll.gameObject.AddComponent<ScrollRect>();
            scroll.scrollRect.verticalNormalizedPosition = 0.5f;
            scroll.speed = 1f;

            EngineLoop.PressKey(KeyCode.DownArrow);
            EngineLoop.Frame();
            float down = scroll.scrollRect.verticalNormalizedPosition;
            EngineLoop.PressKey(KeyCode.UpArrow);
            EngineLoop.Frame();
            // Down lowers verticalNormalizedPosition below its start of 0.5, and up raises it
            // again.
            Assert.True(down < 0.5f && scroll.scrollRect.verticalNormalizedPosition > down);
        }

        [Fact]
        public void TheDebugConsoleShowsTheNewestLogLines()
        {
            GameObject obj = new GameObject("DebugConsole");
            obj.SetActive(false);
            DebugConsole console = obj.AddComponent<DebugConsole>();
            Text lines = obj.AddComponent<Text>();
            SetField(console, "textObject", lines);
            // With maxLines at 1, only the newest log line stays in the console.
            SetField(console, "maxLines", 1);
            obj.SetActive(true);

            LogManager.Instance.GetLogger(typeof(ScreenTests)).Err("first");
            LogManager.Instance.GetLogger(typeof(ScreenTests)).Err("second");
            // An Err line is shown in red, tagged with the logger's type name; Trim drops the
            // surrounding line breaks.
            Assert.Equal("<color=#ff0000>[ScreenTests] second</color>", lines.text.Trim());
        }

        private class CountingPoolable : Poolable
        {
            /// <summary>
            /// Counts calls from the pool: Inits for each hand-out, Releases for each return.
            /// </summary>
            public int Inits;
            public int Releases;
            public override void OnPooledInit() { Inits++; }
            public override void OnPooledRelease() { Releases++; }
        }

        [Fact]
        public void ThePoolHandsOutReleasedObjectsAgain()
        {
            CountingPoolable prefab = new GameObject("Counting").AddComponent<CountingPoolable>();
            // The pooling id is the key under which the pool groups copies of this prefab.
            SetField(prefab, "poolingId", "counting");
            PooledObjectManager pool = PooledObjectManager.Instance;

            GameObject a = pool.GetObject(prefab);
            GameObject b = pool.GetObject(prefab);
            // With no object released yet, the second request makes a new object.
            Assert.NotSame(a, b);
            Assert.True(a.activeSelf && b.activeSelf);
            pool.ReleaseObject(a.GetComponent<CountingPoolable>());
            Assert.False(a.activeSelf);
            Assert.Equal(1, a.GetComponent<CountingPoolable>().Releases);

            // The released object is handed out again, reactivated.
            Assert.Same(a, pool.GetObject(prefab));
            Assert.True(a.activeSelf);
            // Inits reaches 2: once at the first hand-out and again at reuse.
            Assert.Equal(2, a.GetComponent<CountingPoolable>().Inits);
        }

        private class Holder : MonoBehaviour
        {
            [NotNull]
            public GameObject Target;
            /// <summary>
            /// Without NotNull, this field is never reported, even while null.
            /// </summary>
            public GameObject Optional = null;
        }

        private class ListLogger : ISanityCheckLogger
        {
            public List<string> Messages = new List<string>();
            public void Log(string _message, Object _context) { Messages.Add(_message); }
        }

        [Fact]
        public void TheSanityCheckReportsANullOrDestroyedNotNullField()
        {
            Holder holder = new GameObject("Holder").AddComponent<Holder>();
            ListLogger log = new ListLogger();
            // A null Target fails the check with one message of the form Class::Field.
            Assert.False(SanityCheckUtil.checkAttributes(holder, log));
            Assert.Equal(new[] { "Holder::Target is not allowed to be null!" }, log.Messages);

            holder.Target = new GameObject("Target");
            Assert.True(SanityCheckUtil.checkAttributes(holder, log));
            // Destroy takes effect at the end of the frame. After that, the destroyed Target fails
            // the check like null.
            Object.Destroy(holder.Target);
            EngineLoop.Frame();
            Assert.False(SanityCheckUtil.checkAttributes(holder, log));
        }
    }
}
