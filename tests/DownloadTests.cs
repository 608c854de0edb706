/*
 * Exercises updatable resource mode through Enter, which logs a guest in and records each distinct
 * procedure entered after login until a target procedure is reached and the log holds an expected
 * line. The first test points the update source at the build folder and reuses one data folder
 * across two scenes: the first entry must pass through ProcedureDownload with progress events
 * mirrored on the loading form, and the second must skip the download. The second test supplies a
 * version file naming a prefab that is absent and expects the client to stay in ProcedureDownload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hall.Hotfix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Updatable resource mode: a game's group downloads from the update folder before the game starts.
    /// </summary>
    public class DownloadTests
    {
        [Fact]
        public void FirstEntryDownloadsWithProgressAndTheNextGoesStraightToTheGame()
        {
            // Created here rather than by ClientScene, so it outlives the first scene and the
            // second Enter finds the group already downloaded.
            string data = Directory.CreateTempSubdirectory("client").FullName;
            List<float> progress = new List<float>();
            List<string> procedures = Enter(AppContext.BaseDirectory, data, "ProcedureGame", scene =>
            {
                // Subscribed at the login screen so that no progress event fired after login is
                // missed.
                Main.GameEntry.Event.Subscribe(DownLoadEventArgs.EventId, (sender, e) => progress.Add(((DownLoadEventArgs)e).Progress));
            }, scene =>
            {
                UnityGameFramework.Runtime.UIForm loading = Main.GameEntry.UI.GetUIForm(UIViewNameDef.Loading);
                if (progress.Count > 0 && scene.Procedure == "ProcedureDownload")
                {
                    Assert.Equal(progress.Last(), loading.GetComponentsInChildren<Slider>(false)[0].value);
                    // The label shows the last progress rounded up to a whole percent: 0.423 gives
                    // Ceil(42.3) = 43, so "43%".
                    Assert.Equal($"{Mathf.Ceil(progress.Last() * 100)}%", loading.GetComponentsInChildren<Text>(false)[0].text);
                }
            });
            Assert.Equal(new[] { "ProcedureDownload", "ProcedureLoading", "ProcedureGame" }, procedures);
            Assert.True(progress.Count > 2);
            Assert.Equal(1, progress.Last());

            Assert.Equal(new[] { "ProcedureLoading", "ProcedureGame" }, Enter(AppContext.BaseDirectory, data, "ProcedureGame", null, null));
        }

        [Fact]
        public void FileMissingFromTheUpdateFolderIsLoggedAndHoldsTheDownload()
        {
            string updates = Directory.CreateTempSubdirectory("updates").FullName;
            // A single tab-separated line pairing the TeenPatti group with a prefab path that does
            // not exist in this otherwise empty update folder.
            File.WriteAllText(Path.Combine(updates, "version.txt"), "TeenPatti\tAssets/Games/TeenPatti/Prefabs/Missing.prefab\n");
            List<string> procedures = Enter(updates, Directory.CreateTempSubdirectory("client").FullName, "ProcedureDownload", null, null, "complete with errors");
            Assert.Equal(new[] { "ProcedureDownload" }, procedures);
        }

        /// <summary>
        /// Logs in and returns the procedures seen after login (ProcedureLoading passes to ProcedureDownload within
        /// one frame), until the last one is reached and the log holds the expected line.
        /// </summary>
        private static List<string> Enter(string updatableDir, string data, string last, Action<ClientScene> atLogin, Action<ClientScene> eachFrame, string logged = "")
        {
            List<string> procedures = new List<string>();
            using ClientScene scene = new ClientScene(updatableDir: updatableDir, dataDir: data);
            scene.ReachLogin();
            atLogin?.Invoke(scene);
            scene.Login();
            Assert.True(scene.RunUntil(() =>
            {
                eachFrame?.Invoke(scene);
                // Login and hall procedures are left out, and a procedure is added only when it
                // differs from the last one added, so each stay is recorded once.
                if (scene.Procedure != "ProcedureLogin" && scene.Procedure != "ProcedureHall" && procedures.LastOrDefault() != scene.Procedure)
                {
                    procedures.Add(scene.Procedure);
                }
                // With the default empty text, Logged holds as soon as any line has been logged,
                // so only the procedure matters.
                return scene.Procedure == last && scene.Logged(logged);
            }));
            // One more simulated second must leave the procedure unchanged, so a procedure that is
            // only passed through fails the test.
            scene.Run(1);
            Assert.Equal(last, scene.Procedure);
            return procedures;
        }
    }
}
