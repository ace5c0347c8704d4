/*
 * Checks SGameUI's layered UI stack: pushing, finding and popping on the root, top, dialog and HUD
 * layers, teardown of a destroyed UI, named child UIs, input and data dispatch, and hit tests
 * against UIBlock rectangles. LogUI records each lifecycle callback as "<event> <id>" in one
 * static list that the assertions read. The constructor builds an SGameUI with a Canvas and four
 * LogUI layers and keeps those layers in fields. Prefab registers addressable prefabs under
 * "<key>.prefab". A separate class checks sprite-based and RectTransform-based progress bars.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace SYDENOR.Tests
{
    /// <summary>
    /// OnShow and OnHide log and then call the base method, while OnActive and OnLost only log.
    /// </summary>
    public class LogUI : BaseUI
    {
        /// <summary>
        /// Static, so every LogUI instance appends here; tests clear it before the steps whose
        /// callbacks they compare.
        /// </summary>
        public static List<string> Log = new List<string>();
        public override void OnShow(object[] args) { Log.Add("show " + UIId); base.OnShow(args); }
        public override void OnHide() { Log.Add("hide " + UIId); base.OnHide(); }
        public override void OnActive() => Log.Add("active " + UIId);
        public override void OnLost() => Log.Add("lost " + UIId);
    }

    public class UITests : EngineTest
    {
        SGameUI _ui;
        BaseUI _root, _top, _dialog, _hud;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh SGameUI and an
        /// emptied log.
        /// </summary>
        public UITests()
        {
            LogUI.Log.Clear();
            _ui = Place<SGameUI>("UI", ui =>
            {
                ui.gameObject.AddComponent<Canvas>();
                // Creates a child object under the UI root that carries a LogUI and serves as one
                // layer.
                BaseUI Layer(string name) { var go = new GameObject(name); go.transform.SetParent(ui.transform); return go.AddComponent<LogUI>(); }
                // Each layer is assigned to its SGameUI field through Set and also kept in a test
                // field for later assertions.
                Set(ui, "_root", _root = Layer("root"));
                Set(ui, "_topRoot", _top = Layer("top"));
                Set(ui, "_dialogUI", _dialog = Layer("dialog"));
                Set(ui, "_hudUI", _hud = Layer("hud"));
            });
        }

        /// <summary>
        /// The prefab is named id + "Prefab" and registered under key + ".prefab", so "ui/shop"
        /// becomes "ui/shop.prefab"; single defaults to true.
        /// </summary>
        static GameObject Prefab(string key, string id, bool single = true)
        {
            var prefab = Engine.NewPrefab(id + "Prefab");
            var ui = prefab.AddComponent<LogUI>();
            Set(ui, "_uiId", id);
            ui._single = single;
            Engine.PutAddressable(key + ".prefab", prefab);
            return prefab;
        }

        [Fact]
        public void PushPopAndFindOnEachLayer()
        {
            Prefab("ui/shop", "shop");
            Prefab("ui/tip", "tip", single: false);
            var shop = _ui.Push("ui/shop");
            // Because shop is single, a second push returns the same instance and the log holds
            // one activation followed by one show.
            Assert.Same(shop, _ui.Push("ui/shop"));
            Assert.Same(shop, _ui.GetUI("ui/shop"));
            Assert.Same(shop, _ui.FindUI("shop"));
            Assert.Equal(_root.transform, shop.transform.parent);
            Assert.Equal(new[] { "active shop", "show shop" }, LogUI.Log);

            var tip = shop.Push("ui/tip");
            Assert.True(tip.IsUIActive);
            Assert.False(shop.IsUIActive);
            // tip is not single, so every push creates a new instance, while FindUI still returns
            // the first one.
            Assert.NotSame(tip, shop.Push("ui/tip"));
            Assert.Same(tip, _ui.FindUI("tip"));
            // Cleared here so the hide check sees only the callbacks from the pops below.
            LogUI.Log.Clear();
            tip.PopSelf();
            Assert.False(tip.IsShow);
            Assert.False(tip.gameObject.activeSelf);
            _ui.Pop("shop");
            Assert.Contains("hide shop", LogUI.Log);
            Assert.Null(_ui.FindUI("shop"));

            // The top and dialog layers each have their own push, find and pop calls, and the HUD
            // layer is checked through IsShow.
            Assert.Same(_ui.PushTop("ui/tip"), _ui.FindTopUI("tip"));
            _ui.PopTop("tip");
            Assert.Null(_ui.FindTopUI("tip"));
            Assert.Same(_ui.PushDialog("ui/tip"), _ui.FindDialogUI("tip"));
            _ui.PopDialog("tip");
            Assert.Null(_ui.FindDialogUI("tip"));
            var hudTip = _ui.PushHUD("ui/tip");
            Assert.True(hudTip.IsShow);
            _ui.PopHUD("tip");
            Assert.False(hudTip.IsShow);
        }

        [Fact]
        public void DestroySelfLeavesTheCacheAndPopByPathReadsTheResourcesPrefab()
        {
            var prefab = Prefab("ui/shop", "shop");
            // The same prefab is also registered under the resource path "UI/Shop", which
            // PopByPath is given instead of the addressable key.
            Engine.PutResource("UI/Shop", prefab);
            var shop = _ui.Push("ui/shop");
            _root.PopByPath("UI/Shop");
            Assert.False(shop.IsShow);

            _ui.Push("ui/shop");
            Prefab("ui/tip", "tip", single: false);
            shop.Push("ui/tip"); shop.Push("ui/tip");
            LogUI.Log.Clear();
            // DestroySelf must hide both tips before shop itself; Unity destroys objects at the
            // end of a frame, so one frame passes before checking.
            shop.DestroySelf();
            Frames(1);
            Assert.False(shop);
            Assert.Equal(new[] { "hide tip", "hide tip", "hide shop" }, LogUI.Log);
            // After destruction the key is no longer found, and a new push builds a fresh
            // instance.
            Assert.Throws<KeyNotFoundException>(() => _ui.GetUI("ui/shop"));
            Assert.NotSame(shop, _ui.Push("ui/shop"));
        }

        [Fact]
        public void ChildUIsArePushedAndPoppedByName()
        {
            var prefab = Prefab("ui/bag", "bag");
            // Each child starts inactive inside the prefab and is shown only when pushed by its
            // object name.
            foreach (var name in new[] { "Tab", "Page" })
            {
                var child = new GameObject(name);
                child.AddComponent<LogUI>();
                child.transform.SetParent(prefab.transform);
                child.SetActive(false);
            }
            var bag = _ui.Push("ui/bag");
            bag.PushChild("Tab");
            bag.PushChild("Page");
            var tab = bag.transform.Find("Tab").GetComponent<BaseUI>();
            Assert.True(tab.IsShow && tab.gameObject.activeSelf);
            Assert.Equal(2, bag.Children.Count);

            bag.PopChild("Tab");
            Assert.False(tab.IsShow || tab.gameObject.activeSelf);
            // The parameterless PopChild is expected to leave Children empty after Tab was already
            // popped.
            bag.PopChild();
            Assert.Empty(bag.Children);
        }

        [Fact]
        public void InputEventsAndDataReachTheShownUIs()
        {
            Prefab("ui/shop", "shop");
            var shop = _ui.Push("ui/shop");
            var got = new List<string>();
            shop.AddInputHandle(ev => got.Add("shop " + ev));
            _hud.AddInputHandle(ev => got.Add("hud " + ev));
            _ui.SetButtonInputHandler(() => 7);
            Frames(1);
            // A single frame passes the button value 7 to the shown shop handler first and then to
            // the HUD handler.
            Assert.Equal(new[] { "shop 7", "hud 7" }, got);

            shop.AddReciveDataHandler(args => got.Add("data " + args[0]));
            shop.SendData(3);
            // The two input entries come first, so the data entry is at index 2.
            Assert.Equal("data 3", got[2]);
        }

        [Fact]
        public void EnabledBlocksCatchPointsInsideThem()
        {
            var block = new GameObject("Block");
            var rect = block.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(100, 50);
            rect.position = new Vector3(200, 100, 0);
            block.AddComponent<UIBlock>();
            // With the default centre pivot, the 100 by 50 rectangle at (200, 100) spans x 150 to
            // 250 and y 75 to 125, so (240, 120) hits and (260, 120) misses on x.
            Assert.True(_ui.RaycastBlocks(new Vector3(240, 120, 0)));
            Assert.False(_ui.RaycastBlocks(new Vector3(260, 120, 0)));
            block.GetComponent<UIBlock>().enabled = false;
            Assert.False(_ui.RaycastBlocks(new Vector3(240, 120, 0)));
        }
    }

    public class ProgressBarTests : EngineTest
    {
        [Fact]
        public void SpriteBarSizesShiftsAndFollowsItsBoundTarget()
        {
            var bar = Place<SProgressBar>("Bar", b =>
            {
                b._bg = new GameObject("bg").AddComponent<SpriteRenderer>();
                b._bar = new GameObject("bar").AddComponent<SpriteRenderer>();
                b._bar.size = new Vector2(1, 0.2f);
                b._bar.transform.SetParent(b.transform);
            });
            // Length 2 gives a background of 2.05 by 0.25, which is the bar's 0.2 height plus 0.05
            // in each direction.
            bar.SetStandardLength(2);
            Assert.Equal(2.05f, bar._bg.size.x, 3);
            Assert.Equal(0.25f, bar._bg.size.y, 3);
            // Progress 0.25 makes the bar 0.5 wide and moves it to x -0.75, which keeps its left
            // edge at -1.
            bar.SetProgress(0.25f);
            Assert.Equal(0.5f, bar._bar.size.x, 3);
            Assert.Equal(-0.75f, bar._bar.transform.localPosition.x, 3);

            var target = new GameObject("Enemy").transform;
            target.position = new Vector3(3, 0, 0);
            float hp = 1;
            bar.SetProgressDataSource(() => hp);
            // After a frame the bar sits at the target's position plus the (0, 2, 0) offset and
            // reads its progress from the data source.
            bar.SetTarget(target, new Vector3(0, 2, 0));
            hp = 0.5f;
            Frames(1);
            Assert.Equal(new Vector3(3, 2, 0), bar.transform.position);
            Assert.Equal(0.5f, bar.progress);
            // Deactivating the target is expected to destroy the bar by the following frame.
            target.gameObject.SetActive(false);
            Frames(1);
            Assert.False(bar);
        }

        [Fact]
        public void RectBarSetsSizeDelta()
        {
            var bar = Place<SProgressBarUI>("Bar", b =>
            {
                b._bg = new GameObject("bg").AddComponent<RectTransform>();
                b._bar = new GameObject("bar").AddComponent<RectTransform>();
                b._bar.sizeDelta = new Vector2(100, 20);
                // A standard length of 100 with progress 0.3 gives a width of 30 and a background
                // width of 100.05, and the height of 20 is kept.
                b._standardLen = 100;
            });
            Assert.Equal(20f, bar._bar.sizeDelta.y);
            bar.SetProgress(0.3f);
            Assert.Equal(30f, bar._bar.sizeDelta.x, 3);
            Assert.Equal(100.05f, bar._bg.sizeDelta.x, 3);
            // A null target is expected to destroy the bar after one frame.
            bar.SetTarget(null, Vector3.zero);
            Frames(1);
            Assert.False(bar);
        }
    }
}
