using System.Collections.Generic;
using BangGame;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The shooting gallery: a TargetController with its positions, pattern and target templates,
    /// the BangGameController, the round's CountDownTimer and the way back to the map.
    /// </summary>
    public static class BangScene
    {
        [Scene("level_101")]
        public static void Build()
        {
            Kit.Camera();
            var canvas = Kit.Canvas("Canvas");
            var timer = Kit.Ui("Timer", canvas.transform).Add<CountDownTimer>();
            // StartTimer takes the third Image as the fill and the second as the red bar.
            Kit.Image("Back", timer.transform);
            Kit.Image("Red", timer.transform);
            Kit.Image("Fill", timer.transform);
            Kit.Text("Time", timer.transform);
            var bang = new AnimatorSpec("bang");
            bang.Layer("Base Layer").State("bang", 0.5f, false);
            Kit.Ui("Bang", timer.transform).Inactive().Add<Animator>().runtimeAnimatorController = bang;
            Kit.Button("Back", canvas.transform, game.SceneManager.Instance, nameof(game.SceneManager.MoveToScene), "MapScene");

            var gallery = Kit.Go("Gallery");
            var targets = gallery.Add<TargetController>();
            gallery.Add<BangGameController>().Set("timer", timer).Set("roundTime", 30f);
            Kit.Go("Targets", gallery.transform);
            var positions = Kit.Go("Positions", gallery.transform).transform;
            for (int i = 0; i < 6; i++)
                targets.Positions.Add(Kit.Go("P" + (i + 1), new Vector3(-6 + i % 3 * 5, i < 3 ? 1 : -4), positions).transform);
            targets.Pattern = new List<int> { 312, 4, 11, 123, 21 };
            var templates = Kit.Go("Templates", gallery.transform).transform;
            targets.TargetPrefab = new List<Target>
            {
                Template<Target>("Target", templates),
                Template<Target>("Armored", templates),
                Template<Target>("Bomb", templates),
                Template<ShootingFloatingTarget>("Shooter", templates)
            };
            targets.TargetPrefab[1].isBlastResist = true;
            // The bomb withstands its own blast, or Blasting would reach it again.
            targets.TargetPrefab[2].isBlastResist = true;
            Kit.Wire(targets.TargetPrefab[2].Effect, targets.TargetPrefab[2], nameof(Target.Blasting));
            var shooter = (ShootingFloatingTarget)targets.TargetPrefab[3];
            Kit.Wire(shooter.OnShoot, timer, nameof(CountDownTimer.ChangeTime), -5f);
        }

        /// <summary>A target with a collider and a "Hit" effect its Effect shows.</summary>
        static T Template<T>(string name, Transform parent) where T : Target
        {
            var go = Kit.Go(name, parent);
            go.Add<BoxCollider2D>();
            var hit = Kit.Go("Hit", go.transform).Inactive();
            var target = go.Add<T>();
            Kit.Wire(target.Effect, hit, nameof(GameObject.SetActive), true);
            return target;
        }
    }
}
