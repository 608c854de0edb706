/*
 * Tests the hotfix UI widgets one by one, mostly on hand-built GameObjects whose time is advanced
 * with EngineLoop.Step. This lets fades, rolls and scrolls be checked at exact fractions of their
 * duration. Components whose serialized fields point at other objects are built from JSON prefab
 * text through Spawn, and the atlas binding and loading view run inside a ClientScene past login.
 * ErrorLog gathers error-level log lines for tests that expect none, and Dispose resets the loop
 * after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hall.Hotfix;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class WidgetTests : IDisposable
    {
        // Each test's objects, coroutines and tweens are gone before the next one starts.
        public void Dispose()
        {
            EngineLoop.Reset();
        }

        /// <summary>
        /// Writes the JSON to a temporary .prefab, loads it through AssetDatabase and deletes the
        /// directory before instantiating, so the copy is made from the asset already loaded.
        /// </summary>
        private static GameObject Spawn(string json)
        {
            DirectoryInfo dir = Directory.CreateTempSubdirectory("prefab");
            string file = Path.Combine(dir.FullName, "p.prefab");
            File.WriteAllText(file, json);
            GameObject prefab = AssetDatabase.LoadAssetAtPath<GameObject>(file);
            dir.Delete(true);
            return Object.Instantiate(prefab);
        }

        /// <summary>
        /// Subscribes in its constructor and unsubscribes in Dispose, so a using block limits it to
        /// one test. Only LogType.Error lines are kept.
        /// </summary>
        private sealed class ErrorLog : IDisposable
        {
            public readonly List<string> Lines = new List<string>();

            public ErrorLog()
            {
                Application.logMessageReceived += OnLog;
            }

            private void OnLog(string text, string stack, LogType type)
            {
                if (type == LogType.Error)
                {
                    Lines.Add(text);
                }
            }

            public void Dispose()
            {
                Application.logMessageReceived -= OnLog;
            }
        }

        /// <summary>
        /// Steps 1/30 s frames until the sum reaches seconds, so the time run is at least seconds
        /// and at most about one frame more, give or take float drift.
        /// </summary>
        private static void Frames(float seconds)
        {
            for (float t = 0; t < seconds; t += 1 / 30f)
            {
                EngineLoop.Step(1 / 30f);
            }
        }

        // Clicks within the interval go to IntervalNotEnoughCallback; a long press fires once and swallows its click.
        [Fact]
        public void ExpandButtonDropsFastClicksAndLongPressSwallowsClick()
        {
            ExpandButton btn = new GameObject("b").AddComponent<ExpandButton>();
            btn.ClickIntervalTime = 1;
            int clicks = 0, tooFast = 0, longPress = 0;
            btn.onClick.AddListener(() => clicks++);
            btn.IntervalNotEnoughCallback.AddListener(() => tooFast++);
            btn.OnLongPress.AddListener(() => longPress++);
            PointerEventData e = new PointerEventData(null) { clickCount = 1 };
            // The clock moves one interval before the first click. The second click comes at once
            // and the third half an interval later, both too fast, so only one click counts.
            EngineLoop.Step(btn.ClickIntervalTime);
            btn.OnPointerClick(e);
            btn.OnPointerClick(e);
            Frames(btn.ClickIntervalTime / 2);
            btn.OnPointerClick(e);
            Assert.Equal((1, 2), (clicks, tooFast));
            // The interval runs from the last accepted click: this click is about 1.1 s after the
            // first but only about 0.6 s after the last rejected one, and it still counts.
            Frames(btn.ClickIntervalTime / 2 + 0.1f);
            btn.OnPointerClick(e);
            Assert.Equal((2, 2), (clicks, tooFast));

            btn.OnPointerDown(e);
            Frames(btn.m_LongPressTime / 2);
            Assert.Equal(0, longPress);
            // Waiting the longer of the two times makes the long press fire and keeps the next
            // short click clear of the interval. The click right after release is swallowed and
            // not counted as too fast.
            Frames(Math.Max(btn.m_LongPressTime, btn.ClickIntervalTime));
            btn.OnPointerUp(e);
            btn.OnPointerClick(e);
            Assert.Equal((2, 2, 1), (clicks, tooFast, longPress));

            // A one-frame press fires no long press, and its click counts.
            btn.OnPointerDown(e);
            EngineLoop.Step(1 / 30f);
            btn.OnPointerUp(e);
            btn.OnPointerClick(e);
            Assert.Equal((3, 2, 1), (clicks, tooFast, longPress));
        }

        // Awake captures width and scale; a mesh rebuild shrinks the transform when the rect grows past that width.
        [Fact]
        public void AutoTextScaleRescalesOnMeshRebuild()
        {
            GameObject go = new GameObject("t");
            RectTransform rt = go.AddComponent<RectTransform>();
            rt.sizeDelta = new Vector2(200, 40);
            rt.localScale = new Vector3(2, 2, 1);
            AutoTextScale fx = go.AddComponent<AutoTextScale>();
            // Awake reads 200 and 2 from the rect and scale.
            Assert.Equal((200f, 2f), (fx.width, fx.Scale));
            rt.sizeDelta = new Vector2(400, 40);
            // Without an axis flag, a wider rect leaves the scale alone.
            fx.ModifyMesh(new VertexHelper());
            Assert.Equal((2f, 2f), (rt.localScale.x, rt.localScale.y));
            fx.Horizontal = true;
            fx.ModifyMesh(new VertexHelper());
            // Horizontal scales x by captured width over current width: 200 / 400 × 2 = 1.
            // Vertical then does the same for y.
            Assert.Equal((200f / 400 * 2, 2f), (rt.localScale.x, rt.localScale.y));
            fx.Vertical = true;
            fx.ModifyMesh(new VertexHelper());
            Assert.Equal((200f / 400 * 2, 200f / 400 * 2), (rt.localScale.x, rt.localScale.y));
            rt.sizeDelta = new Vector2(100, 40);
            // A rect narrower than the captured width restores the captured scale of 2 on all axes
            // instead of growing it.
            fx.ModifyMesh(new VertexHelper());
            Assert.Equal((2f, 2f, 2f), (rt.localScale.x, rt.localScale.y, rt.localScale.z));

            GameObject set = new GameObject("s");
            set.SetActive(false);
            set.AddComponent<RectTransform>().sizeDelta = new Vector2(50, 40);
            AutoTextScale preset = set.AddComponent<AutoTextScale>();
            preset.width = 300;
            preset.Scale = 1.5f;
            // Fields set while the object is inactive survive activation instead of being replaced
            // by the rect's 50 and the default scale of 1.
            set.SetActive(true);
            Assert.Equal((300f, 1.5f), (preset.width, preset.Scale));
        }

        // Vertex colours run from bottomColor at the lowest y to topColor at the highest; empty or inactive meshes are left alone.
        [Fact]
        public void GradientTextLerpsColoursByHeight()
        {
            GradientText fx = new GameObject("g").AddComponent<GradientText>();
            // An empty mesh passes without error.
            fx.ModifyMesh(new VertexHelper());
            float[] ys = { 0, 10, 40, 30 };
            VertexHelper vh = new VertexHelper();
            vh.AddUIVertexQuad(ys.Select(y => new UIVertex { position = new Vector3(0, y, 0) }).ToArray());
            fx.ModifyMesh(vh);
            Color32 bottom = Color.black, top = Color.white;
            UIVertex v = new UIVertex();
            for (int i = 0; i < ys.Length; i++)
            {
                // With y running from 0 to 40, the vertices at 10 and 30 get 0.25 and 0.75 of the
                // way from black to white.
                Color32 want = Color32.Lerp(bottom, top, (ys[i] - ys.Min()) / (ys.Max() - ys.Min()));
                vh.PopulateUIVertex(ref v, i);
                Assert.Equal((want.r, want.g, want.b, want.a), (v.color.r, v.color.g, v.color.b, v.color.a));
            }

            VertexHelper off = new VertexHelper();
            off.AddUIVertexQuad(ys.Select(y => new UIVertex { position = new Vector3(0, y, 0) }).ToArray());
            fx.gameObject.SetActive(false);
            fx.ModifyMesh(off);
            // Vertex 2 sits at y 40 and would be white if coloured; on an inactive component its
            // red stays 0.
            Assert.Equal(0, Pop(off, 2).color.r);
        }

        private static UIVertex Pop(VertexHelper vh, int i)
        {
            UIVertex v = new UIVertex();
            vh.PopulateUIVertex(ref v, i);
            return v;
        }

        // An animated set shows old and new numbers and moves down one spacing over speed seconds; a plain set snaps back.
        [Fact]
        public void NumberRollRollsOneSpacing()
        {
            GameObject go = new GameObject("n");
            Text old = go.AddComponent<Text>();
            GameObject child = new GameObject("c");
            child.transform.SetParent(go.transform);
            Text next = child.AddComponent<Text>();
            NumberRoll roll = go.AddComponent<NumberRoll>();
            // A plain set writes the old text and leaves the roll at y 0.
            roll.setValue(5);
            Assert.Equal(("5", 0f), (old.text, go.transform.localPosition.y));
            roll.setValue(8, true);
            Assert.Equal(("5", "8"), (old.text, next.text));
            // Halfway through speed the object is down half a spacing. It stops at one full
            // spacing and stays there through an extra speed's worth of time.
            EngineLoop.Step(roll.speed / 2);
            Assert.Equal(-roll.spacing / 2, go.transform.localPosition.y);
            EngineLoop.Step(roll.speed / 2);
            EngineLoop.Step(roll.speed);
            Assert.Equal(-roll.spacing, go.transform.localPosition.y);
            // Setting the value already shown starts no roll, so the text and position stay.
            roll.setValue(8, true);
            EngineLoop.Step(roll.speed / 2);
            Assert.Equal(("5", -roll.spacing), (old.text, go.transform.localPosition.y));
            roll.setValue(9, true);
            EngineLoop.Step(roll.speed / 2);
            // A plain set in the middle of a roll snaps back to y 0 with the new text, and the
            // roll does not continue on the next step.
            roll.setValue(3);
            EngineLoop.Step(roll.speed / 2);
            Assert.Equal(("3", 0f), (old.text, go.transform.localPosition.y));
        }

        // Rolls with a prefix, then with a suffix, in sequence; equal values print the end value unformatted.
        [Fact]
        public void ScrollNumTextRollsWithPrefixAndSuffix()
        {
            GameObject go = new GameObject("s");
            Text text = go.AddComponent<Text>();
            ScrollNumText num = go.AddComponent<ScrollNumText>();
            num.ScrollNum(1, 3, 1, "$");
            num.ScrollNumEnd(3, 5, 1, "%");
            // After 0.5 s of the first 1 s roll the value is halfway, 2. The suffixed roll starts
            // when the first ends, so at 1.5 s it reads 4 and at 2 s it ends on 5.
            EngineLoop.Step(0.5f);
            Assert.Equal("$" + 2f.ToString("F2"), text.text);
            EngineLoop.Step(1f);
            Assert.Equal(4f.ToString("F2") + "%", text.text);
            EngineLoop.Step(0.5f);
            Assert.Equal(5f.ToString("F2") + "%", text.text);
            // A roll asked for while one plays waits for it to end.
            num.ScrollNum(5, 7, 1, "$");
            EngineLoop.Step(0.5f);
            // This second roll is asked for 0.5 s into the first: at 0.75 s the first shows 6.5,
            // and 0.5 s into the second it shows 8.
            num.ScrollNumEnd(7, 9, 1, "%");
            EngineLoop.Step(0.25f);
            Assert.Equal("$" + 6.5f.ToString("F2"), text.text);
            EngineLoop.Step(0.75f);
            Assert.Equal(8f.ToString("F2") + "%", text.text);
            num.ScrollNum(7, 7, 1, "$");
            Assert.Equal("$" + 7f, text.text);
            num.ScrollNumEnd(7, 7, 1, "%");
            Assert.Equal(7f + "%", text.text);
        }

        private static void ToggleShowsLabel(Type type)
        {
            // TYPE is replaced by the component type, and an empty reference path points at the
            // root. The on label starts inactive, so the asserts show the component sets it on
            // wake.
            GameObject go = Spawn("""
                { "name": "t", "components": [
                    { "type": "UnityEngine.UI.Toggle", "fields": { "m_IsOn": true } },
                    { "type": "TYPE", "fields": { "Toggle": "", "OnText": "on", "OffText": "off" } } ],
                  "children": [
                    { "name": "on", "active": false, "components": [ { "type": "UnityEngine.UI.Text" } ] },
                    { "name": "off", "components": [ { "type": "UnityEngine.UI.Text" } ] } ] }
                """.Replace("TYPE", type.FullName));
            GameObject on = go.transform.GetChild(0).gameObject, off = go.transform.GetChild(1).gameObject;
            Toggle toggle = go.transform.GetComponent<Toggle>();
            Assert.Equal((true, false), (on.activeSelf, off.activeSelf));
            toggle.isOn = false;
            Assert.Equal((false, true), (on.activeSelf, off.activeSelf));
            toggle.isOn = true;
            Assert.Equal((true, false), (on.activeSelf, off.activeSelf));
        }

        // The on label shows while the toggle is on, from wake and after each change.
        [Fact]
        public void ToggleSwitchTextFollowsToggle()
        {
            ToggleShowsLabel(typeof(ToggleSwitchText));
        }

        [Fact]
        public void ToggleMonoFollowsToggle()
        {
            ToggleShowsLabel(typeof(ToggleMono));
        }

        // Alpha moves linearly over the time and the action runs once at the end.
        [Fact]
        public void CanvasGroupGradientFadesThenRunsAction()
        {
            CanvasGroup group = new GameObject("c").AddComponent<CanvasGroup>();
            int done = 0;
            // Alpha fades from 1 to 0 over 1 s: 0.75 after a quarter, then 0 with one call at the
            // end, and no further call later.
            UIUtils.CanvasGroupGradient(group, 1, 0, 1, () => done++);
            EngineLoop.Step(0.25f);
            Assert.Equal((0.75f, 0), (group.alpha, done));
            EngineLoop.Step(0.75f);
            Assert.Equal((0f, 1), (group.alpha, done));
            EngineLoop.Step(0.5f);
            Assert.Equal(1, done);
            // The reverse fade ends at 1 and calls its own action once.
            UIUtils.CanvasGroupGradient(group, 0, 1, 1, () => done++);
            EngineLoop.Step(1f);
            Assert.Equal((1f, 2), (group.alpha, done));
        }

        // Pool of (ceil((view+space)/(item+space))+1)*count items placed by line and slot, rebound as the content scrolls either way; the end event fires once per arrival.
        [Fact]
        public void TableViewPoolsPlacesAndRebindsItems()
        {
            GameObject go = Spawn("""
                { "name": "tv", "rect": true, "components": [
                    { "type": "UnityEngine.UI.ScrollRect", "fields": { "viewport": "view", "content": "view/content" } },
                    { "type": "Hall.Hotfix.TableView", "fields": { "m_ScrollRect": "", "m_ItemPrefab": "item", "count": 2, "space": 10 } } ],
                  "children": [
                    { "name": "view", "rect": true, "components": [ { "type": "UnityEngine.RectTransform", "fields": { "sizeDelta": [600, 500] } } ],
                      "children": [ { "name": "content", "rect": true } ] },
                    { "name": "item", "rect": true, "active": false,
                      "components": [ { "type": "UnityEngine.RectTransform", "fields": { "sizeDelta": [300, 100] } } ] } ] }
                """);
            TableView tv = go.transform.GetComponent<TableView>();
            RectTransform content = go.transform.GetComponent<ScrollRect>().content;
            float view = 500, width = 600, item = 100, space = 10, line = item + space;
            int count = 2, size = 30, lines = (size + count - 1) / count;
            int pool = ((int)Math.Ceiling((view + space) / line) + 1) * count;
            List<int> bound = new List<int>();
            int ends = 0;
            tv.ItemRefresh = (obj, i) => bound.Add(i);
            tv.ViewEndEvent = () => ends++;
            tv.Reset(size);
            Assert.Equal(pool, content.childCount);
            Assert.Equal(Enumerable.Range(0, pool), bound);
            Assert.Equal(Math.Max(view, lines * item + (lines - 1) * space), content.sizeDelta.y);
            foreach (GameObject obj in tv.GetItems())
            {
                int i = int.Parse(obj.name), row = i / count, slot = i % count;
                Vector2 p = ((RectTransform)obj.transform).anchoredPosition;
                // Slots split the 600 width into two centred columns at x -150 and 150. Rows step
                // down by item plus space: y -50, -160 and so on.
                Assert.Equal((-width / 2 + width / count * (slot + 0.5f), -item * (row + 0.5f) - space * row), (p.x, p.y));
            }

            // Scrolls to 5 past the top of the given line and returns the item indices bound after
            // one frame.
            int[] Scroll(int toLine)
            {
                bound.Clear();
                content.localPosition = new Vector3(0, toLine * line + 5, 0);
                EngineLoop.Step(1 / 30f);
                return tv.GetItems().Select(o => int.Parse(o.name)).ToArray();
            }
            Assert.Equal(Enumerable.Range(3 * count, pool), Scroll(3));
            Assert.Equal(Enumerable.Range(pool, 3 * count), bound);
            Assert.Equal(Enumerable.Range(count, pool), Scroll(1));
            Assert.Equal(Enumerable.Range(count, 2 * count).Reverse(), bound);
            Assert.Equal(pool, content.childCount);
            Scroll(6);
            Assert.Equal(0, ends);

            // The end is 1640 - 500 = 1140, and floor(1140 / 110) = 10 lines. Items 20 to 29
            // therefore stay bound, and the end event fires once over the two frames.
            float end = content.sizeDelta.y - view;
            content.localPosition = new Vector3(0, end, 0);
            EngineLoop.Step(1 / 30f);
            EngineLoop.Step(1 / 30f);
            int first = (int)Math.Floor(end / line) * count;
            Assert.Equal(Enumerable.Range(first, size - first), tv.GetItems().Select(o => int.Parse(o.name)));
            Assert.Equal(1, ends);
            // Leaving the end and coming back fires the event again. Jumping from the top straight
            // to the end rebinds the tail without growing the pool.
            Scroll(8);
            content.localPosition = new Vector3(0, end, 0);
            EngineLoop.Step(1 / 30f);
            Assert.Equal(2, ends);
            Assert.Equal(Enumerable.Range(0, pool), Scroll(0));
            content.localPosition = new Vector3(0, end, 0);
            EngineLoop.Step(1 / 30f);
            Assert.Equal(Enumerable.Range(first, size - first), tv.GetItems().Select(o => int.Parse(o.name)));
            Assert.Equal(pool, content.childCount);
        }

        // SendMessage collisions reach the enter and stay handlers with the other object; a null collision or a cleared handler does nothing.
        [Fact]
        public void CollisionHelperForwardsCollisionMessages()
        {
            using ErrorLog errors = new ErrorLog();
            GameObject go = new GameObject("a"), other = new GameObject("b");
            CollisionHelper helper = go.AddComponent<CollisionHelper>();
            List<string> got = new List<string>();
            helper.InertAction(o => got.Add("enter " + o.name), o => got.Add("stay " + o.name));
            go.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other });
            go.SendMessage("OnCollisionStay2D", new Collision2D { gameObject = other });
            // A null collision is ignored without logging an error.
            go.SendMessage("OnCollisionEnter2D", null);
            // Passing only an enter handler clears the stay handler, so the next stay does
            // nothing.
            helper.InertAction(o => got.Add("enter2 " + o.name));
            go.SendMessage("OnCollisionStay2D", new Collision2D { gameObject = other });
            go.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other });
            Assert.Equal(new[] { "enter b", "stay b", "enter2 b" }, got);
            Assert.Empty(errors.Lines);
        }

        // A screen differing from 1920x1080 scales by the larger ratio so the background covers it; one matching side and a smaller other keeps 1.
        [Fact]
        public void UIBgAdapterScalesToCoverScreen()
        {
            try
            {
                // 2400×1080 gives 1.25 and 1920×1200 gives 1200 / 1080 ≈ 1.11. 1600×1080 keeps 1,
                // because its height matches and its width is smaller.
                foreach ((int w, int h) in new[] { (2400, 1080), (1920, 1200), (1600, 1080) })
                {
                    Screen.SetResolution(w, h, true);
                    Vector3 s = new GameObject("bg").AddComponent<UIBgAdapter>().transform.localScale;
                    float want = Math.Max(w / 1920f, h / 1080f);
                    Assert.Equal((want, want, want), (s.x, s.y, s.z));
                }
            }
            finally
            {
                // Screen size is global, so it is put back for later tests.
                Screen.SetResolution(1920, 1080, true);
            }
        }

        // On a notched screen the RectTransform takes the safe area's size, left at half the unsafe width, bottom 0.
        [Fact]
        public void UIAdapterFitsRectToSafeArea()
        {
            using ErrorLog errors = new ErrorLog();
            try
            {
                Screen.SetResolution(2400, 1080, true);
                // The left offset comes from the unsafe width, (2400 - 2280) / 2 = 60, not from
                // safe.x of 80.
                Rect safe = new Rect(80, 30, 2280, 1050);
                Screen.safeArea = safe;
                GameObject go = Spawn("""
                    { "name": "ui", "rect": true, "components": [ { "type": "Hall.Hotfix.UIAdapter", "fields": { "RectTransform": "" } } ] }
                    """);
                RectTransform r = (RectTransform)go.transform;
                Assert.Equal(((2400 - safe.width) / 2, 0f, safe.width, safe.height), (r.anchoredPosition.x, r.anchoredPosition.y, r.sizeDelta.x, r.sizeDelta.y));
                Assert.Equal((0f, 0f, 0f, 0f, 0f, 0f), (r.anchorMin.x, r.anchorMin.y, r.anchorMax.x, r.anchorMax.y, r.pivot.x, r.pivot.y));
                // A UIAdapter with no RectTransform set logs no error.
                new GameObject("none").AddComponent<UIAdapter>();
                Assert.Empty(errors.Lines);
            }
            finally
            {
                Screen.SetResolution(1920, 1080, true);
                // The safe area is reset to the whole screen after the resolution is restored.
                Screen.safeArea = new Rect(0, 0, Screen.width, Screen.height);
            }
        }

        // The engine's request for TeenPattiUIAtlas gets the atlas loaded from SpriteAtlasDef's path; an unknown name is ignored.
        [Fact]
        public void SpriteAtlasBindingAnswersAtlasRequests()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            SpriteAtlas got = null;
            bool unknown = false;
            SpriteAtlasManager.RequestAtlas("TeenPattiUIAtlas", atlas => got = atlas);
            SpriteAtlasManager.RequestAtlas("NoSuchAtlas", atlas => unknown = true);
            Assert.True(scene.RunUntil(() => got != null));
            // The atlas comes back named after the file in SpriteAtlasDef's path.
            Assert.Equal(Path.GetFileNameWithoutExtension(SpriteAtlasDef.AtlasDefs["TeenPattiUIAtlas"]), got.name);
            // Half a second more gives the unknown request time to answer before it is checked.
            scene.Run(0.5f);
            Assert.False(unknown);
        }

        // Without user data the bar slides toward 99 over 2 s; a download event sets it; the loading-value event closes the form.
        [Fact]
        public void LoadingViewShowsProgressAndCloses()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            UIComponent ui = Main.GameEntry.UI;
            int serial = ui.OpenUIForm("Assets/Hall/Loading/Prefabs/LoadingView.prefab", "Top");
            Assert.True(scene.RunUntil(() => ui.GetUIForm(serial) != null));
            UIForm form = ui.GetUIForm(serial);
            LoadingView view = form.GetComponent<LoadingView>();
            Text num = form.GetComponentsInChildren<Text>(true)[0];
            // The form's canvas uses the sorting layer Line.
            Assert.Equal("Line", form.GetComponent<Canvas>().sortingLayerName);
            scene.Run(1);
            float mid = view.slider.value;
            Assert.True(mid > 0 && mid < 0.99f, "mid " + mid);
            // The text shows the slider as a percentage, matched to three decimals.
            Assert.Equal(mid * 100, float.Parse(num.text), 3);
            scene.Run(1.2f);
            // After 2.2 s the slide has stopped at 0.99, shown as 99.
            Assert.Equal((99 / 100f, 99f.ToString()), (view.slider.value, num.text));

            float p = 0.451f;
            Main.GameEntry.Event.Fire(this, DownLoadEventArgs.Create(p));
            Assert.True(scene.RunUntil(() => view.slider.value == p));
            // The bar takes 0.451 as is, while the text rounds up: ceil(45.1) = 46%.
            Assert.Equal(Math.Ceiling(p * 100) + "%", num.text);
            Main.GameEntry.Event.Fire(this, LoadingValueEventArgs.Create());
            Assert.True(scene.RunUntil(() => ui.GetUIForm(serial) == null));
        }
    }
}
