/*
 * Checks helper code from the hall hotfix and main assemblies against an engine loop that the
 * tests step by hand. The helpers covered are timers, the message event bus, singleton components,
 * validators and formatters, cached prefs, image and Spine helpers, asset paths, UI extensions,
 * data rows and tables, game entry assets and unobserved task faults. Plain tests advance time
 * with EngineLoop.Step at fixed frame lengths, so every expected count can be traced frame by
 * frame. Tests that need the framework build a ClientScene, reach login and poll with RunUntil.
 * Dispose resets the loop after each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Hall.Hotfix;
using Hall.Hotfix.Game;
using Main;
using Main.Hotfix;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Xunit;
using EventManager = Hall.Hotfix.EventManager;

namespace Tests
{
    public class HelperTests : IDisposable
    {
        // Each test's objects, coroutines and tweens are gone before the next one starts.
        public void Dispose()
        {
            EngineLoop.Reset();
        }

        /// <summary>
        /// Builds Game Framework/Builtin/Object Pool from three bare GameObjects. The SingleMono
        /// test finds singletons parented under this path, so tests build it before asking for an
        /// Instance.
        /// </summary>
        private static void BuildObjectPool()
        {
            Transform builtin = new GameObject("Builtin").transform;
            builtin.SetParent(new GameObject("Game Framework").transform);
            new GameObject("Object Pool").transform.SetParent(builtin);
        }

        /// <summary>
        /// With the default 0.25 s, four frames make one second, so a 0.25 s timer fires every
        /// frame and a 0.5 s timer every second frame.
        /// </summary>
        private static void Steps(int frames, float dt = 0.25f)
        {
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.Step(dt);
            }
        }

        /// <summary>
        /// The test runs fifteen 0.25 s frames in all. The timers are a 0.5 s endless one, a 0.25 s
        /// one limited to three fires, three 0.25 s endless ones cancelled after the first frame
        /// (one by id, two by owner), and two 1 s timers, one paused and one reset.
        /// </summary>
        [Fact]
        public void TimerManagerTicksCancelsStopsResetsAndReusesSweptTimers()
        {
            BuildObjectPool();
            TimerManager tm = SingleMono<TimerManager>.Instance;
            Dictionary<long, int> fired = new Dictionary<long, int>();
            Action<long> count = id => fired[id] = fired.GetValueOrDefault(id) + 1;
            object owner = new object();
            long endless = tm.AddTimerEvent(null, 0.5f, count);
            long counted = tm.AddTimerEvent(null, 0.25f, count, 3);
            long byId = tm.AddTimerEvent(null, 0.25f, count);
            long owned1 = tm.AddTimerEvent(owner, 0.25f, count);
            long owned2 = tm.AddTimerEvent(owner, 0.25f, count);
            long paused = tm.AddTimerEvent(null, 1f, count);
            long reset = tm.AddTimerEvent(null, 1f, count);
            Steps(1);
            tm.CancelTimerEvent(byId);
            tm.CancelTimerEvent(owner);
            // Frames two and three end at 0.75 s. By then the limited timer reaches its third fire
            // and stops, the endless 0.5 s timer has fired once, and neither 1 s timer has fired
            // yet.
            Steps(2);
            tm.StopTimerEvent(paused);
            // ResetCDTimeTimer returns the same id and restarts the countdown from 0.75 s, so this
            // timer is due at 1.75 s rather than 1 s.
            Assert.Equal(reset, tm.ResetCDTimeTimer(reset));
            Steps(3);
            // At 1.5 s the 0.5 s timer has fired at 0.5, 1.0 and 1.5. The paused timer missed its
            // 1 s fire, and the reset one is not due until 1.75 s.
            Assert.Equal(new[] { 3, 3, 1, 1, 1, 0, 0 }, new[] { endless, counted, byId, owned1, owned2, paused, reset }.Select(id => fired.GetValueOrDefault(id)));
            // Resuming does not keep the 0.75 s already run. The timer fires only on the fourth
            // frame after this call, a full second later, while the reset timer fires on the first
            // of these frames at 1.75 s.
            tm.CancelStopTimerEvent(paused);
            Steps(3);
            Assert.Equal(0, fired.GetValueOrDefault(paused));
            Assert.Equal(1, fired[reset]);
            Steps(1);
            Assert.Equal(1, fired[paused]);
            Steps(2);
            // Timers added after others have finished run like new ones: two fires for the limited
            // timer and one per frame for the other.
            long again = tm.AddTimerEvent(null, 0.25f, count, 2);
            long again2 = tm.AddTimerEvent(null, 0.25f, count);
            Steps(3);
            Assert.Equal(2, fired[again]);
            Assert.Equal(3, fired[again2]);
            // 15 frames × 0.25 s = 3.75 s, so the 0.5 s timer has fired (int)7.5 = 7 times,
            // untouched by every cancel, stop and reset.
            Assert.Equal((int)(15 * 0.25f / 0.5f), fired[endless]);
        }

        /// <summary>
        /// Handlers of one id run in subscription order, and a handler added twice runs twice. The
        /// once flag drops its handler after the first fire.
        /// </summary>
        [Fact]
        public void EventManagerRunsOnceOnlyAndUnsubscribesOneOrAll()
        {
            EventManager events = new EventManager();
            List<string> ran = new List<string>();
            CSBuffer msg = CSBuffer.New();
            // The handler records "wrong" if the buffer it receives is not the same object passed
            // to Fire.
            Action<CSBuffer> a = m => ran.Add(m == msg ? "a" : "wrong");
            Action<CSBuffer> b = m => ran.Add("b");
            events.Subscribe(1, m => ran.Add("once"), true);
            events.Subscribe(1, a);
            events.Subscribe(1, b);
            events.Subscribe(1, b);
            // A subscribe with no handler adds nothing that runs on the next fire.
            events.Subscribe(1);
            events.Subscribe(2, a);
            events.Subscribe(2, b);
            events.Fire(1, msg);
            Assert.Equal(new[] { "once", "a", "b", "b" }, ran);
            ran.Clear();
            // Only one of the two b entries is taken out, since b still runs once per fire below.
            // A lambda that was never subscribed is simply not found.
            events.UnSubscribe(1, b);
            events.UnSubscribe(1, m => ran.Add("never subscribed"));
            events.Subscribe(1, m => ran.Add("reused"));
            events.Fire(1, msg);
            events.Fire(1, msg);
            Assert.Equal(new[] { "a", "b", "reused", "a", "b", "reused" }, ran);
            ran.Clear();
            events.UnAllSubscribe(2);
            // Firing an id that was cleared or never used, and unsubscribing from it, neither
            // throws nor runs anything.
            events.Fire(2, msg);
            events.Fire(3, msg);
            events.UnSubscribe(3, a);
            Assert.Empty(ran);

            Action<CSBuffer> self = null;
            // A handler that removes itself during Fire does not stop the handlers after it in
            // that same fire.
            self = m => { ran.Add("self"); events.UnSubscribe(4, self); };
            events.Subscribe(4, self);
            events.Subscribe(4, a);
            events.Subscribe(4, b);
            events.Fire(4, msg);
            Assert.Equal(new[] { "self", "a", "b" }, ran);
            ran.Clear();
            events.Subscribe(5, a);
            events.Subscribe(5, self = m => { ran.Add("last"); events.UnSubscribe(5, self); });
            events.Fire(5, msg);
            Assert.Equal(new[] { "a", "last" }, ran);
            ran.Clear();
            // Clearing all handlers from inside a handler does stop the rest of that fire, so a
            // never runs.
            events.Subscribe(6, m => { ran.Add("clear"); events.UnAllSubscribe(6); });
            events.Subscribe(6, a);
            events.Fire(6, msg);
            Assert.Equal(new[] { "clear" }, ran);
        }

        [Fact]
        public void SingleMonoLivesUnderThePoolDestroysDuplicatesAndComesBack()
        {
            // A SingleMono node is placed under the pool first. The instance lands in it and the
            // pool keeps one child, so the existing node is reused rather than doubled.
            BuildObjectPool();
            GameObject holder = GameObject.Find("Game Framework/Builtin/Object Pool");
            new GameObject("SingleMono").transform.SetParent(holder.transform);
            TimerManager first = SingleMono<TimerManager>.Instance;
            Assert.Same(first.gameObject, GameObject.Find("Game Framework/Builtin/Object Pool/SingleMono/TimerManager"));
            Assert.Equal(1, holder.transform.childCount);
            GameObject other = new GameObject("Other");
            other.AddComponent<TimerManager>();
            Assert.NotNull(other.transform.GetComponent<TimerManager>());
            // One frame later the extra TimerManager has lost its component while its GameObject
            // survives, and Instance still returns the first.
            EngineLoop.Step(0.1f);
            Assert.Null(other.transform.GetComponent<TimerManager>());
            Assert.True(other);
            Assert.Same(first, SingleMono<TimerManager>.Instance);
            // Once the instance's GameObject is destroyed, Instance makes a new one at the same
            // path.
            UnityEngine.Object.Destroy(first.gameObject);
            EngineLoop.Step(0.1f);
            TimerManager second = SingleMono<TimerManager>.Instance;
            Assert.False(first);
            Assert.NotSame(first, second);
            Assert.Same(second.gameObject, GameObject.Find("Game Framework/Builtin/Object Pool/SingleMono/TimerManager"));
        }

        [Fact]
        public void UtilsChecksPhoneEmailAndPhoneOrEmail()
        {
            // Null and empty input fail all three checks.
            foreach (string empty in new[] { null, "" })
            {
                Assert.False(Utils.CheckPhone(empty) || Utils.CheckEmail(empty) || Utils.CheckPhoneOrMail(empty));
            }
            Assert.True(Utils.CheckPhone("13800138000") && Utils.CheckPhoneOrMail("13800138000"));
            // CheckPhone accepts eleven digits starting with 2, but CheckPhoneOrMail rejects that
            // number, so it is stricter than CheckPhone or CheckEmail alone.
            Assert.True(Utils.CheckPhone("23800138000"));
            Assert.False(Utils.CheckPhoneOrMail("23800138000"));
            Assert.False(Utils.CheckPhone("1380013800") || Utils.CheckPhone("138001380001") || Utils.CheckPhone("1380013800a"));
            Assert.False(Utils.CheckEmail("13800138000"));
            // Dots, a hyphen and a plus in the local part, plus a subdomain, all pass. A domain
            // without a dot, an empty local part or a space fails.
            Assert.True(Utils.CheckEmail("a.b-c+d@mail.example.com") && Utils.CheckPhoneOrMail("a.b-c+d@mail.example.com"));
            Assert.False(Utils.CheckPhone("a.b-c+d@mail.example.com"));
            Assert.False(Utils.CheckEmail("a@example") || Utils.CheckPhoneOrMail("a@example") || Utils.CheckEmail("@example.com") || Utils.CheckEmail("a b@example.com"));
        }

        [Fact]
        public void UtilsFormatsGoldEventIdsPlatformAndMachineCode()
        {
            // Each case must match the invariant "#,0" grouping, e.g. -123456 as "-123,456", out
            // to both long extremes.
            foreach (long n in new[] { 0L, 7, -7, 999, -999, 1000, -123456, 1234567, long.MaxValue, long.MinValue })
            {
                Assert.Equal(n.ToString("#,0", CultureInfo.InvariantCulture), Utils.Gold(n));
            }
            // 3 * 10000 + 12 + 5 = 30017. The two trailing arguments are added, so swapping them
            // gives the same id.
            Assert.Equal(3 * 10000 + 12 + 5, Utils.ReturnMsgEventId(3, 12, 5));
            Assert.Equal(Utils.ReturnMsgEventId(3, 5, 12), Utils.ReturnMsgEventId(3, 12, 5));
            // The platform is global, so the finally block puts it back for later tests.
            RuntimePlatform saved = Application.platform;
            try
            {
                string code = SystemInfo.deviceUniqueIdentifier;
                (RuntimePlatform, ushort, string)[] cases =
                {
                    (RuntimePlatform.WindowsEditor, 1, "obvano"), (RuntimePlatform.WindowsPlayer, 1, "obvanoWIN"),
                    (RuntimePlatform.IPhonePlayer, 2, "obvanoios"), (RuntimePlatform.Android, 3, "obvanoandroid"),
                    (RuntimePlatform.WebGLPlayer, 4, "obvanowebgl"), (RuntimePlatform.LinuxPlayer, 0, "obvano"),
                };
                // Each platform maps to an id and a prefix placed before the device identifier.
                // Linux falls to id 0 and the same bare prefix the editor gets.
                foreach ((RuntimePlatform platform, ushort id, string prefix) in cases)
                {
                    Application.platform = platform;
                    Assert.Equal(id, Utils.GetPlatformID());
                    Assert.Equal(prefix + code, Utils.GetMachineCode());
                }
            }
            finally
            {
                Application.platform = saved;
            }
        }

        [Fact]
        public void UtilsCacheDataRoundTripsThroughPlayerPrefs()
        {
            string saved = Application.persistentDataPath;
            try
            {
                // Using a fresh temp directory as persistentDataPath gives the prefs an empty
                // store.
                Application.persistentDataPath = Directory.CreateTempSubdirectory("prefs").FullName;
                // A missing key returns the fallback, or "" when no fallback is given.
                Assert.Equal("fallback", Utils.GetCacheData("account", "fallback"));
                Assert.Equal("", Utils.GetCacheData("account"));
                Utils.SetCacheData("account", "guest\t1");
                // Setting a key with no value stores something that reads back as "" rather than
                // as missing, so the fallback is not used.
                Utils.SetCacheData("cleared");
                Assert.Equal("guest\t1", Utils.GetCacheData("account", "fallback"));
                Assert.Equal("", Utils.GetCacheData("cleared", "fallback"));
            }
            finally
            {
                Application.persistentDataPath = saved;
            }
        }

        [Fact]
        public void UtilsLoadsAFileImageAndReportsAFailedUrlWithNull()
        {
            string dir = Directory.CreateTempSubdirectory("img").FullName;
            string file = Path.Combine(dir, "face.png");
            // The test only checks that a texture comes back for a file that exists.
            File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            MonoBehaviour host = new GameObject("host").AddComponent<MonoBehaviour>();
            Texture2D[] got = new Texture2D[2];
            int done = 0;
            host.StartCoroutine(Utils.SendLoadImgRequest(new Uri(file).AbsoluteUri, t => { got[0] = t; done++; }));
            host.StartCoroutine(Utils.SendLoadImgRequest(new Uri(Path.Combine(dir, "missing.png")).AbsoluteUri, t => { got[1] = t; done++; }));
            // The requests finish on their own clock, so the loop steps frames and sleeps against
            // a ten-second wall-clock limit instead of a frame count.
            DateTime limit = DateTime.Now.AddSeconds(10);
            while (done < 2 && DateTime.Now < limit)
            {
                EngineLoop.Step(1 / 30f);
                Thread.Sleep(2);
            }
            Assert.Equal(2, done);
            Assert.NotNull(got[0]);
            // The missing file reaches its callback as null rather than as an exception.
            Assert.Null(got[1]);
        }

        [Fact]
        public void UtilsPlaySkeletonGraphicAniCallsBackOnceEvenWhenLooping()
        {
            // A null skeleton returns without calling back; the callback here throws if it is
            // called.
            Utils.PlaySkeletonGraphicAni(null, "idle", () => throw new InvalidOperationException());
            SkeletonGraphic skeleton = new GameObject("spine").AddComponent<SkeletonGraphic>();
            // With time scale 0 and loop on, five frames still give exactly one callback. A
            // callback that throws is also run only once.
            skeleton.AnimationState.TimeScale = 0;
            int calls = 0;
            Utils.PlaySkeletonGraphicAni(skeleton, "win", () => calls++, true);
            SkeletonGraphic failing = new GameObject("spine2").AddComponent<SkeletonGraphic>();
            int failingCalls = 0;
            Utils.PlaySkeletonGraphicAni(failing, "lose", () => { failingCalls++; throw new InvalidOperationException(); }, true);
            Steps(5);
            Assert.Equal(1, calls);
            Assert.Equal(1, failingCalls);
        }

        [Fact]
        public void AssetUtilityBuildsEachHelpersPath()
        {
            // Configs live under Assets/Main, the other kinds under Assets/Hall/Base, and UI
            // sounds under Assets/Hall/UI. The flag picks .bytes or .txt, except for the
            // dictionary, which is .txt either way.
            Assert.Equal("Assets/Main/Configs/Runtime/Game.bytes", AssetUtility.GetConfigAsset("Game", true));
            Assert.Equal("Assets/Main/Configs/Runtime/Game.txt", AssetUtility.GetConfigAsset("Game", false));
            Assert.Equal("Assets/Hall/Base/DataTables/Sign.bytes", AssetUtility.GetDataTableAsset("Sign", true));
            Assert.Equal("Assets/Hall/Base/DataTables/Sign.txt", AssetUtility.GetDataTableAsset("Sign", false));
            Assert.Equal("Assets/Hall/Base/Localization/Default.txt", AssetUtility.GetDictionaryAsset("Default", true));
            Assert.Equal("Assets/Hall/Base/Localization/Default.txt", AssetUtility.GetDictionaryAsset("Default", false));
            Assert.Equal("Assets/Hall/Base/Fonts/Main.ttf", AssetUtility.GetFontAsset("Main"));
            Assert.Equal("Assets/Hall/Base/Scenes/Menu.unity", AssetUtility.GetSceneAsset("Menu"));
            Assert.Equal("Assets/Hall/Base/Music/Lobby.mp3", AssetUtility.GetMusicAsset("Lobby"));
            Assert.Equal("Assets/Hall/Base/Sounds/Coin.wav", AssetUtility.GetSoundAsset("Coin"));
            Assert.Equal("Assets/Hall/Base/Entities/Chip.prefab", AssetUtility.GetEntityAsset("Chip"));
            Assert.Equal("Assets/Hall/Base/UI/UIForms/Shop.prefab", AssetUtility.GetUIFormAsset("Shop"));
            Assert.Equal("Assets/Hall/UI/UISounds/Click.wav", AssetUtility.GetUISoundAsset("Click"));
        }

        [Fact]
        public void UIExtensionFadesAlphaAndSmoothsSliderOverFrames()
        {
            GameObject go = new GameObject("fade");
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            Slider slider = go.AddComponent<Slider>();
            Slider instant = new GameObject("instant").AddComponent<Slider>();
            MonoBehaviour host = go.AddComponent<MonoBehaviour>();
            // This step sets the frame time to 0.25 s before any coroutine starts. Each
            // coroutine's first pass, run inside StartCoroutine, therefore already moves a quarter
            // of a second.
            EngineLoop.Step(0.25f);
            group.alpha = 0.9f;
            slider.value = 0.5f;
            List<float> alphas = new List<float>(), values = new List<float>();
            host.StartCoroutine(group.FadeToAlpha(0.1f, 1f));
            host.StartCoroutine(slider.SmoothValue(0.2f, 0.5f));
            host.StartCoroutine(instant.SmoothValue(0.4f, 0f));
            // A zero duration sets the slider at once.
            Assert.Equal(0.4f, instant.value);
            for (int frame = 0; frame < 6; frame++)
            {
                alphas.Add(group.alpha);
                values.Add(slider.value);
                EngineLoop.Step(0.25f);
            }
            // Alpha is recorded before each step: 0.25, 0.5, 0.75 and 1 of the way from 0.9 to
            // 0.1, then held at 0.1.
            Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f }.Select(t => Mathf.Lerp(0.9f, 0.1f, t)).Concat(new[] { 0.1f, 0.1f }), alphas);
            // The slider's 0.5 s run reaches halfway on its first pass and 0.2 on the second.
            Assert.Equal(new[] { Mathf.Lerp(0.5f, 0.2f, 0.5f), Mathf.Lerp(0.5f, 0.2f, 1f), 0.2f, 0.2f, 0.2f, 0.2f }, values);
        }

        [Fact]
        public void DataRowsParseTextAndBinaryRowsAndATableFileLoads()
        {
            DRPlinko plinko = new DRPlinko();
            // The first column is skipped, quotes are stripped, and the comma inside "2.5,1" stays
            // in the value. The plinko row also drops the column after Id, which is P1 here.
            Assert.True(plinko.ParseDataRow("\t7\tP1\t\"high\"\t16\t3\t\"2.5,1\"", null));
            Assert.Equal((7, "high", 16, 3, "2.5,1"), (plinko.Id, plinko.risk, plinko.row, plinko.position, plinko.multiple));
            DRSign sign = new DRSign();
            Assert.True(sign.ParseDataRow("x\t2\t1002\tDay 2\t\"coin_2\"", null));
            Assert.Equal((2, 1002, "Day 2", "coin_2"), (sign.Id, sign.Item_id, sign.Title, sign.icon));
            DRNationalFlag flag = new DRNationalFlag();
            Assert.True(flag.ParseDataRow("\t91\tIN\tflag_in\tIndia", null));
            Assert.Equal((91, "IN", "flag_in", "India"), (flag.Id, flag.Code, flag.FlagIcon, flag.Country));
            // A non-numeric Id throws FormatException instead of returning false.
            Assert.Throws<FormatException>(() => new DRSign().ParseDataRow("\tone\t1\tt\ti", null));
            // Binary rows are 7-bit ints and length-prefixed UTF-8 strings after three padding
            // bytes, parsed from offset 3. The values 300 and 129 each take two bytes, and the
            // plinko layout has no field for the skipped text column.
            byte[] b = Binary(w => { w.Write7BitEncodedInt(300); w.Write("低"); w.Write7BitEncodedInt(8); w.Write7BitEncodedInt(200); w.Write("1.5"); });
            Assert.True(plinko.ParseDataRow(b, 3, b.Length - 3, null));
            Assert.Equal((300, "低", 8, 200, "1.5"), (plinko.Id, plinko.risk, plinko.row, plinko.position, plinko.multiple));
            b = Binary(w => { w.Write7BitEncodedInt(129); w.Write7BitEncodedInt(5001); w.Write("第一天"); w.Write("day1"); });
            Assert.True(sign.ParseDataRow(b, 3, b.Length - 3, null));
            Assert.Equal((129, 5001, "第一天", "day1"), (sign.Id, sign.Item_id, sign.Title, sign.icon));
            b = Binary(w => { w.Write7BitEncodedInt(86); w.Write("CN"); w.Write("flag_cn"); w.Write("中国"); });
            Assert.True(flag.ParseDataRow(b, 3, b.Length - 3, null));
            Assert.Equal((86, "CN", "flag_cn", "中国"), (flag.Id, flag.Code, flag.FlagIcon, flag.Country));
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            string file = Path.Combine(Directory.CreateTempSubdirectory("table").FullName, "Sign.txt");
            // The table file has a header line starting with #, a CRLF line end, a blank line and
            // a quoted title, and all of these load as two clean rows.
            File.WriteAllText(file, "#\tId\tItem\tTitle\tIcon\n\t1\t1001\tDay 1\tday1\r\n\n\t2\t1002\t\"Day 2\"\tday2\n");
            object userData = new object();
            List<string> loaded = new List<string>();
            // Only events carrying this test's userData are counted.
            Main.GameEntry.Event.Subscribe(LoadDataTableSuccessEventArgs.EventId, (sender, e) =>
            {
                LoadDataTableSuccessEventArgs ne = (LoadDataTableSuccessEventArgs)e;
                if (ne.UserData == userData)
                {
                    loaded.Add(ne.DataTableAssetName);
                }
            });
            Main.GameEntry.DataTable.LoadDataTable("Sign", file, userData);
            // A name with no DR class logs an error and raises no success event, so only the Sign
            // load is recorded.
            Main.GameEntry.DataTable.LoadDataTable("Nope", file, userData);
            Assert.True(scene.RunUntil(() => loaded.Count > 0));
            Assert.Equal(new[] { file }, loaded);
            Assert.True(scene.Logged("Can not get data row type with class name 'Hall.Hotfix.DRNope, Hall.Hotfix'."));
            GameFramework.DataTable.IDataTable<DRSign> table = Main.GameEntry.DataTable.GetDataTable<DRSign>();
            Assert.Equal(2, table.Count);
            Assert.Equal((1001, "Day 1", "day1"), (table.GetDataRow(1).Item_id, table.GetDataRow(1).Title, table.GetDataRow(1).icon));
            Assert.Equal((1002, "Day 2", "day2"), (table.GetDataRow(2).Item_id, table.GetDataRow(2).Title, table.GetDataRow(2).icon));
        }

        /// <summary>
        /// Three padding bytes come first so the parsers must honour the start offset. The writer
        /// is disposed to flush it, and MemoryStream.ToArray still works on the closed stream.
        /// </summary>
        private static byte[] Binary(Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            stream.Write(new byte[] { 9, 9, 9 });
            using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8))
            {
                write(writer);
            }
            return stream.ToArray();
        }

        [Fact]
        public void UIExtensionFindsFormsByGroupAndDestroyReleasesThePooledInstance()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            UIComponent ui = Main.GameEntry.UI;
            string login = UIViewNameDef.Login;
            UIForm form = ui.GetUIForm(login);
            // The extension returns the form's Logic, filtered by group name. Default matches,
            // while Top, an unknown group and an unknown asset all give null.
            Assert.Same(form.Logic, UIExtension.GetUIForm(ui, login));
            Assert.Same(form.Logic, UIExtension.GetUIForm(ui, login, "Default"));
            Assert.Null(UIExtension.GetUIForm(ui, login, "Top"));
            Assert.Null(UIExtension.GetUIForm(ui, login, "NoSuchGroup"));
            Assert.Null(UIExtension.GetUIForm(ui, "Assets/NoSuch.prefab"));
            // Opens the login form in Default and waits until its serial resolves.
            UIForm Open()
            {
                int serial = ui.OpenUIForm(login, "Default");
                Assert.True(scene.RunUntil(() => ui.GetUIForm(serial) != null));
                return ui.GetUIForm(serial);
            }
            GameObject instance = form.gameObject;
            // Closing keeps the instance pooled, so reopening brings back the same GameObject.
            UIExtension.CloseUIForm(ui, (UGuiForm)form.Logic);
            Assert.Null(ui.GetUIForm(login));
            form = Open();
            Assert.Same(instance, form.gameObject);
            // Each destroy overload (form, serial, asset name) removes the form from lookup at
            // once and destroys its GameObject within frames. The next open then builds a new one.
            Action<UIForm>[] destroys = { f => ui.DestroyUIForm(f), f => ui.DestroyUIForm(f.SerialId), f => ui.DestroyUIForm(login) };
            foreach (Action<UIForm> destroy in destroys)
            {
                instance = form.gameObject;
                destroy(form);
                Assert.Null(ui.GetUIForm(login));
                Assert.True(scene.RunUntil(() => instance == null));
                form = Open();
                Assert.NotSame(instance, form.gameObject);
            }
        }

        [Fact]
        public void GameEntryCachesAssetsClosesItsViewAndQuitReachesTheRoom()
        {
            using ClientScene scene = new ClientScene();
            scene.Login();
            // Login carries on into ProcedureGame, ending once the client logs that send.
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureGame" && scene.Logged("send 101/101")));
            AbstractGameEntry entry = (AbstractGameEntry)EntryManager.Ins.GetEntry("TeenPatti");
            object asset = new object();
            entry.SaveAsset("a/b.prefab", asset);
            Assert.Same(asset, entry.GetAsset("a/b.prefab"));
            // The entry's asset cache throws KeyNotFoundException for an unknown path.
            Assert.Throws<KeyNotFoundException>(() => entry.GetAsset("a/missing.prefab"));
            GameObject view = Main.GameEntry.UI.GetUIForm(entry.GetViewPath()).gameObject;
            // CloseMainView clears the cache as well as closing the view, whose GameObject is
            // destroyed within frames.
            entry.CloseMainView();
            Assert.Throws<KeyNotFoundException>(() => entry.GetAsset("a/b.prefab"));
            Assert.Null(Main.GameEntry.UI.GetUIForm(entry.GetViewPath()));
            Assert.True(scene.RunUntil(() => view == null));
            // Quitting ends with the server logging the user-left request.
            entry.gameModel.SendQuitGame();
            Assert.True(scene.RunUntil(() => scene.Logged($"recv {UNetWorkEventDef.MDM_GR_USER}/{UNetWorkEventDef.SUB_GR_USER_LEFT_GAME_REQ} leave")));
        }

        [Fact]
        public void HotfixEntryLogsUnobservedTaskExceptions()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            // Collecting, waiting for finalizers and collecting again finalizes the faulted task,
            // which raises TaskScheduler.UnobservedTaskException. The log lines expected below
            // show the AggregateException, the inner exception type and its message.
            FaultUnobserved();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.True(scene.Logged($"Exception type: {typeof(AggregateException)}"));
            Assert.True(scene.Logged($"Exception type: {typeof(TimeZoneNotFoundException)}"));
            Assert.True(scene.Logged("unobserved fault"));
        }

        /// <summary>
        /// NoInlining keeps the source and its task out of the test method's frame, so nothing
        /// there keeps them alive when the collection runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FaultUnobserved()
        {
            TaskCompletionSource source = new TaskCompletionSource();
            source.SetException(new TimeZoneNotFoundException("unobserved fault"));
        }
    }
}
