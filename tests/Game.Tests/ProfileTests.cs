/*
 * Checks player profiles end to end: each test drives a fresh Play with typed host commands such
 * as click, type and key, then asserts on scene objects through Show, on the static ProfileManager
 * and on files in the run's data folder. A second Play built with the first one's DataDir stands
 * for the next launch of the game and reads what the first left on disk. Because ProfileManager is
 * reached through static members, these tests rely on the assembly running tests one at a time.
 */
using System.IO;
using game;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ProfileTests
    {
        const string Players = "/ProfileCanvas/Players";
        const string Create = "/ProfileCanvas/CreatePanel";

        /// <summary>
        /// Each player is stored as a pair of files in the profiles folder, for example Anna.xml
        /// and Anna.hash; the tests check or damage either one.
        /// </summary>
        static string ProfileFile(Play play, string name, string extension) => Path.Combine(play.DataDir, "profiles", name + extension);

        /// <summary>
        /// Opens the create panel from the players list first, unlike the very first player, whose
        /// create panel is already active after the logo.
        /// </summary>
        static void CreatePlayer(Play play, string name) =>
            play.Do("click " + Players + "/all/Buttons/Create_button", "type " + Create + "/InputField " + name, "click " + Create + "/OK");

        [Fact]
        public void PlayersAreCreatedSelectedAndDeletedAndTheLastOneLoadsOnTheNextRun()
        {
            using var first = new Play();
            first.Do("start", "wait 6");
            Assert.Equal("CreatePanel active", first.Show(Create));
            first.Do("type " + Create + "/InputField Anna", "click " + Create + "/OK");
            CreatePlayer(first, "Boris");
            Assert.Equal("Boris", ProfileManager.GetCurrentProfileName());
            // Button (0) holds Anna, the first player made, so selecting it switches the current
            // player back from Boris and closes the list.
            first.Do("click " + Players + "/all/Button (0)", "click " + Players + "/Buttons/Select_button");
            Assert.Equal("Anna", ProfileManager.GetCurrentProfileName());
            Assert.Equal("Players inactive", first.Show(Players));

            first.Do("click /Canvas/Player", "click " + Players + "/Difficulty/HARD");
            Assert.Equal(DIFFICULTY_NAMES.HARD, ProfileManager.CurrentProfileDifficulty);
            // After Boris is deleted, Button (1) shows empty text and his xml file is gone.
            first.Do("click " + Players + "/all/Button (1)", "click " + Players + "/Buttons/Delete_button", "click /ProfileCanvas/DeletePanel/Yes");
            Assert.Equal("Text \"\" active", first.Show(Players + "/all/Button (1)/Text"));
            Assert.False(File.Exists(ProfileFile(first, "Boris", ".xml")));
            Assert.Equal("", first.Errors);

            // Passing the first folder makes this Play not own it, so only first deletes it; using
            // var disposes second before first.
            using var second = new Play(dataDir: first.DataDir);
            second.Do("start", "wait 6");
            Assert.Equal("Anna", ProfileManager.GetCurrentProfileName());
            Assert.Equal(DIFFICULTY_NAMES.HARD, ProfileManager.CurrentProfileDifficulty);
            Assert.Equal("Players inactive", second.Show(Players));
            Assert.Equal("Text \"Anna\" inactive", second.Show(Players + "/all/Button (0)/Text"));
            Assert.True(second.Find(Players + "/all/Button (0)").GetComponent<Image>().enabled);
        }

        [Fact]
        public void TheMenuWelcomesTheCurrentPlayerAndNoOneOnceTheLastIsDeleted()
        {
            using var play = new Play().AtMenu();
            Assert.Equal("PlayerName \"Welcome, Ann!\" active", play.Show("/Canvas/PlayerName"));
            play.Do("click /Canvas/Player");
            CreatePlayer(play, "Boris");
            Assert.Equal("PlayerName \"Welcome, Boris!\" active", play.Show("/Canvas/PlayerName"));
            // Deletes Boris at Button (1) and then Ann at Button (0), leaving no player, so the
            // welcome text becomes empty.
            for (int i = 1; i >= 0; i--)
                play.Do("click " + Players + "/all/Button (" + i + ")", "click " + Players + "/Buttons/Delete_button", "click /ProfileCanvas/DeletePanel/Yes");
            Assert.Equal("PlayerName \"\" active", play.Show("/Canvas/PlayerName"));
        }

        [Fact]
        public void OneEscapeClosesOnlyTheTopPanelWhicheverPanelRunsFirst()
        {
            using var play = new Play().AtMenu();
            var child = new GameObject("child").AddComponent<Panel>();
            // Chains child to parent and parent to the menu's own Canvas panel, so child is the
            // topmost open panel.
            var parent = new GameObject("parent").AddComponent<Panel>().Set("Parent", play.Find("/Canvas").GetComponent<Panel>());
            child.Set("Parent", parent);
            parent.Open();
            child.Open();
            play.Do("key Escape");
            // A single Escape must close child alone; parent stays active even if its own update
            // sees the key before child's does.
            Assert.Equal((false, true), (child.gameObject.activeSelf, parent.gameObject.activeSelf));
        }

        [Theory]
        [InlineData("Li-lly_2!", "LiIIy2", true)]
        [InlineData("?!", "", false)]
        [InlineData("anna", "anna", false)]
        public void TypedNamesKeepOnlyAcceptedCharactersAndEmptyOrTakenNamesAreRefused(string typed, string kept, bool accepted)
        {
            using var play = new Play();
            play.Do("start", "wait 6", "type " + Create + "/InputField Anna", "click " + Create + "/OK");
            CreatePlayer(play, typed);
            // Accepted names clear and hide the field; refused ones leave the filtered text in a
            // still active field. For "?!" nothing is kept, so the empty name is refused; "anna"
            // is refused although it differs from the existing Anna only in case.
            Assert.StartsWith("InputField \"" + (accepted ? "" : kept) + "\" " + (accepted ? "inactive" : "active"), play.Show(Create + "/InputField"));
            Assert.Equal(accepted ? kept : "Anna", ProfileManager.GetCurrentProfileName());
        }

        /// <summary>The panel takes only profiles whose check passes, so a missing hash counts as damage too.</summary>
        [Theory]
        [InlineData(".hash")]
        [InlineData(".xml")]
        public void AProfileDamagedOutsideTheGameIsReportedAndRemoved(string damaged)
        {
            using var first = new Play();
            first.Do("start", "wait 6", "type " + Create + "/InputField Anna", "click " + Create + "/OK");
            string file = ProfileFile(first, "Anna", damaged);
            // Deleting the hash gives HASH_NOT_FOUND, while swapping NORMAL for HARD in the xml
            // gives HASH_DOES_NOT_MATCH.
            if (damaged == ".hash")
                File.Delete(file);
            else
                File.WriteAllText(file, File.ReadAllText(file).Replace("NORMAL", "HARD"));
            Assert.Equal(damaged == ".hash" ? READ_PROFILE_RESULT.HASH_NOT_FOUND : READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH, ProfileManager.CheckProfile("Anna"));

            using var second = new Play(dataDir: first.DataDir);
            second.Do("start", "wait 6");
            // On the next launch the damaged profile is removed with a message, and dismissing it
            // leads to the create panel as if no player existed.
            Assert.Equal("Text \"The saved game of Anna was damaged and has been removed.\" active", second.Show("/ProfileCanvas/MessagePanel/Text"));
            Assert.False(ProfileManager.IsExist());
            Assert.False(File.Exists(ProfileFile(second, "Anna", ".xml")));
            second.Do("click /ProfileCanvas/MessagePanel/OK");
            Assert.Equal("CreatePanel active", second.Show(Create));
        }

        [Fact]
        public void LoadProfileTakesAProfileWithoutHashButNotAChangedOne()
        {
            using var play = new Play();
            play.Do("start");
            ProfileManager.CreateProfile("Anna");
            File.Delete(ProfileFile(play, "Anna", ".hash"));
            // Unlike the start-up check, LoadProfile still makes Anna current when her hash is
            // missing, and SaveProfile then writes a hash that CheckProfile accepts.
            Assert.Equal(READ_PROFILE_RESULT.HASH_NOT_FOUND, ProfileManager.LoadProfile("Anna"));
            Assert.Equal("Anna", ProfileManager.GetCurrentProfileName());
            ProfileManager.SaveProfile();
            Assert.Equal(READ_PROFILE_RESULT.READ_SUCCESS, ProfileManager.CheckProfile("Anna"));

            // Appending a single space is enough to fail the hash check, and an unknown name
            // reports FILE_NOT_FOUND.
            File.AppendAllText(ProfileFile(play, "Anna", ".xml"), " ");
            Assert.Equal(READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH, ProfileManager.LoadProfile("Anna"));
            Assert.Equal(READ_PROFILE_RESULT.FILE_NOT_FOUND, ProfileManager.LoadProfile("Boris"));
        }

        [Fact]
        public void CommonSettingsSurviveARestartAndANewProfileKeepsTheVolumes()
        {
            using var first = new Play();
            first.Do("start");
            ProfileManager.SetCommonProperty("music_volume", 20);
            ProfileManager.SetCommonProperty("isShowHint", 0);

            using var second = new Play(dataDir: first.DataDir);
            // The common command prints "key = value"; values set in the first run are read back
            // after restart, and a new profile starts with the common music_volume of 20.
            Assert.Equal("music_volume = 20", second.Do("start", "common music_volume"));
            Assert.Equal("isShowHint = 0", second.Do("common isShowHint"));
            ProfileManager.CreateProfile("Anna");
            ProfileManager.LoadProfile("Anna");
            Assert.Equal(20, ProfileManager.GetProperty("music_volume"));
        }
    }
}
