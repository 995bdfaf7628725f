/*
 * Drives level_101 of the shooting gallery through Play commands and checks the targets under
 * /Gallery/Targets: they come in waves, are hit by clicks, hold or free their place slots, and the
 * round stops at time zero. Start gives every test the same loaded level half a second in. IsFree
 * reads the TargetController's isFreePosition array to see whether a target's slot is taken. Out
 * steps the game frame by frame until a target's collider is on, so clicks land only on targets
 * past their start pause.
 */
using System.Linq;
using BangGame;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BangTests
    {
        /// <summary>
        /// Path prefix of the target objects; tests append a clone name and sometimes a child such
        /// as /Hit.
        /// </summary>
        const string Targets = "/Gallery/Targets/";

        static Play Start()
        {
            var play = new Play();
            // Every test begins here, half a second into the level, where Target(Clone) can
            // already be found.
            play.Do("start", "load level_101", "wait 0.5");
            return play;
        }

        /// <summary>
        /// Indexes the controller's isFreePosition array with the target's PlaceIndex; true means
        /// the target no longer holds its slot.
        /// </summary>
        static bool IsFree(Play play, Target target) =>
            ((bool[])Kit.Get(play.Find("/Gallery").GetComponent<TargetController>(), "isFreePosition"))[(int)Kit.Get(target, "PlaceIndex")];

        /// <summary>Waits until the named target is out of its start pause and can be hit.</summary>
        static Target Out(Play play, string name)
        {
            // Waits at most 100 frames while the child is missing or its Collider2D is off; the ?.
            // makes a missing child count as not ready. After 100 frames it stops waiting and
            // looks the target up anyway.
            for (int i = 0; i < 100 && play.Find("/Gallery/Targets").transform.Find(name)?.GetComponent<Collider2D>().enabled != true; i++)
                play.Do("frames 1");
            return play.Find(Targets + name).GetComponent<Target>();
        }

        static Target Shooter(Play play) => Out(play, "Shooter(Clone)");

        [Fact]
        public void TargetsComeInWavesAreShotAndTheRoundEndsWithTheTime()
        {
            using var play = Start();
            Assert.Equal("level_101", play.Scene);
            var target = play.Find(Targets + "Target(Clone)").GetComponent<Target>();
            play.Do("click " + Targets + "Target(Clone)");
            // A hit target shows its Hit child at once and gives its slot back.
            Assert.Equal("Hit active", play.Show(Targets + "Target(Clone)/Hit"));
            Assert.True(IsFree(play, target));

            Shooter(play);
            // The bomb's click also hits the shooter beside it but leaves Armored unhit.
            play.Do("click " + Targets + "Bomb(Clone)");
            Assert.Equal("Hit active", play.Show(Targets + "Shooter(Clone)/Hit"));
            Assert.Equal("Hit inactive", play.Show(Targets + "Armored(Clone)/Hit"));

            // Forty seconds runs the timer to 0:00, after which the controller is switched off.
            play.Do("wait 40");
            Assert.Equal("Time \"0:00\" active", play.Show("/Canvas/Timer/Time"));
            Assert.False(play.Find("/Gallery").GetComponent<TargetController>().enabled);
            // The target tree ten seconds later must read exactly the same, so nothing spawns or
            // leaves once the round has ended.
            string left = play.Do("tree /Gallery/Targets");
            Assert.Equal(left, play.Do("wait 10", "tree /Gallery/Targets"));
            Assert.Equal("", play.Errors);
        }

        [Fact]
        public void EachPatternDigitIsATemplateLowestFirst()
        {
            // The pattern starts with 312, then 4.
            using var play = Start();
            Shooter(play);
            // With the pattern 3, 1, 2, then 4, this child order maps digit 1 to Target, 2 to
            // Bomb, 3 to Armored and 4 to Shooter.
            Assert.Equal(new[] { "Armored(Clone)", "Target(Clone)", "Bomb(Clone)", "Shooter(Clone)" },
                play.Find("/Gallery/Targets").transform.Cast<Transform>().Select(t => t.name));
        }

        [Fact]
        public void ABlockingTargetHoldsItsPlaceUntilFreed()
        {
            using var play = Start();
            // The shooter comes to the place the tapped Armored left, before Armored's own exit.
            play.Do("click " + Targets + "Armored(Clone)");
            var shooter = Shooter(play);
            // The shooter's slot, checked once a second below against every Target in the scene.
            int place = (int)Kit.Get(shooter, "PlaceIndex");
            play.Do("wait 1.5");
            for (int i = 0; i < 8; i++)
            {
                play.Do("wait 1");
                Assert.False(IsFree(play, shooter));
                // For eight seconds exactly one Target sits on that slot, so no later wave spawns
                // into the place a live shooter holds.
                Assert.Single(Object.FindObjectsOfType<Target>(), t => (int)Kit.Get(t, "PlaceIndex") == place);
            }
            // Only hitting the shooter frees its slot.
            play.Do("click " + Targets + "Shooter(Clone)");
            Assert.True(IsFree(play, shooter));
        }

        [Fact]
        public void ABlastSparesTargetsNotYetOut()
        {
            using var play = Start();
            // The wave at 6 s is a Bomb, then an Armored and a Target in their start pause.
            play.Do("wait 5.5");
            Out(play, "Bomb(Clone)");
            // The last child is the newest target of the wave, still in its start pause when the
            // bomb goes off.
            var queued = play.Find("/Gallery/Targets").transform.Cast<Transform>().Last().GetComponent<Target>();
            play.Do("click " + Targets + "Bomb(Clone)", "wait 1");
            // The blast neither hits it nor frees its slot.
            Assert.False(queued.transform.Find("Hit").gameObject.activeSelf);
            Assert.False(IsFree(play, queued));
        }

        [Theory]
        [InlineData(false, 5f)]
        [InlineData(true, 0f)]
        public void EachShotOfALiveShooterTakesTimeOff(bool hit, float penalty)
        {
            using var play = Start();
            Shooter(play);
            play.Do("wait 1.5");
            var timer = play.Find("/Canvas/Timer").GetComponent<CountDownTimer>();
            // The remaining time plus Time.time stays constant while the countdown only runs, so
            // any drop in this sum is penalty alone.
            float before = (float)Kit.Get(timer, "time") + Time.time;
            if (hit)
                play.Do("click " + Targets + "Shooter(Clone)");
            play.Do("wait 3");
            // Compared to one decimal place: an unhit shooter takes 5 s off in these three
            // seconds, a hit one nothing, and the Bang indicator is shown only in the unhit case.
            Assert.Equal(penalty, before - ((float)Kit.Get(timer, "time") + Time.time), 1);
            Assert.Equal(hit ? "Bang inactive" : "Bang active", play.Show("/Canvas/Timer/Bang"));
        }
    }
}
