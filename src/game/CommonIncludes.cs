/*
 * Static helpers shared across the game: build flags and level counts, color conversion, sprite
 * loading from an image file, coroutines that push a value over time into a callback, a delayed
 * call, and vector-to-angle math. The coroutines hold no state of their own; they run under
 * StartCoroutine on some MonoBehaviour and report only through the delegate passed in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace game
{
    public class CommonIncludes : MonoBehaviour
    {

        public delegate void changeParametr(float value);
        public delegate void changeVector(Vector3 value);
        public delegate void procedure();

        /// <summary>
        /// Being const, these flags are compiled into every caller, unlike the static counts below,
        /// which can change at run time.
        /// </summary>
        public const bool COLLECTION_MODE = true;
        public const bool DEMO_MODE = false;
        public const bool SURVEY_EXIT_MESSAGE = false;


        public const bool GAMEPLAY_CHEATS_ON = true;
        public const bool MAP_CHEATS_ON = true;


        public static int FULL_VERSION_LEVEL_COUNT = 30;
        public static int DEMO_VERSION_LEVEL_COUNT = 14;
        public static int LEVEL_COUNT = 30;

        public static int COLLECTION_LEVEL_COUNT = 31;
        public static int ARTEF_COUNT = 18;

        /// <summary>
        /// Every component is NaN, and NaN equals no float, itself included, so detecting this
        /// value takes float.IsNaN on a component.
        /// </summary>
        public static Vector3 NanVector3 = new Vector3(float.NaN, float.NaN, float.NaN);

        public static Color ConvertColor(int r, int g, int b, int a)
        {
            // Maps 0–255 channels to 0–1, e.g. (255, 51, 0, 255) gives (1, 0.2, 0, 1); values
            // above 255 are not clamped.
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        public static Sprite LoadNewSprite(string FilePath, Sprite defaultValue = null, float PixelsPerUnit = 100.0f, bool isMinimazed = false)
        {
            // Load a PNG or JPG file from disk to a Texture2D
            // Returns null if load fails

            if (!File.Exists(FilePath))
            {
                return defaultValue;
            }

            byte[] fileData = File.ReadAllBytes(FilePath);
            Texture2D Tex2D;

            // DXT1 is tried first and ARGB32 below if LoadImage rejects the data; a missing file
            // or two rejections return defaultValue. The last constructor argument is the
            // mip-chain flag, and the sprite pivot is its bottom-left corner.
            Tex2D = new Texture2D(4, 4, TextureFormat.DXT1, isMinimazed);
            if (Tex2D.LoadImage(fileData))          // Load the imagedata into the texture (size is set automatically)
            {
                if (Tex2D)
                {
                    return Sprite.Create(Tex2D, new Rect(0.0f, 0.0f, Tex2D.width, Tex2D.height), new Vector2(0, 0), PixelsPerUnit);
                }
                else
                    return defaultValue;
            }


            Tex2D = new Texture2D(4, 4, TextureFormat.ARGB32, isMinimazed);


            if (!Tex2D.LoadImage(fileData)) return defaultValue;         // Load the imagedata into the texture (size is set automatically)

            if (Tex2D)
                return Sprite.Create(Tex2D, new Rect(0.0f, 0.0f, Tex2D.width, Tex2D.height), new Vector2(0, 0), PixelsPerUnit);
            else
                return defaultValue;                     // If data = readable -> return texture

        }


        /// <summary>
        /// Start to end and back, each leg forTime seconds, then startValue again; with single_time
        /// false it repeats until the coroutine is stopped.
        /// </summary>
        public static IEnumerator UniversalPingPongLerp(float startValue, float endValue, float forTime, bool single_time, changeParametr func)
        {
            do
            {
                yield return UniversalLerp(startValue, endValue, forTime, func);
                yield return UniversalLerp(endValue, startValue, forTime, func);
                func(startValue);
            } while (!single_time);

        }
        /// <summary>
        /// t1 grows by deltaTime/forTime, so forTime 0.5 at 60 frames a second takes about 30
        /// frames; the final call lands exactly on endValue even if t1 overshoots. It stalls while
        /// Time.timeScale is 0.
        /// </summary>
        public static IEnumerator UniversalLerp(float startValue, float endValue, float forTime, changeParametr func)
        {
            for (float t1 = 0; t1 < 1;)
            {
                func(Mathf.Lerp(startValue, endValue, t1));
                yield return null;
                t1 += Time.deltaTime / forTime;
            }
            func(endValue);
        }
        public static IEnumerator UniversalLerp(Vector3 startValue, Vector3 endValue, float forTime, changeVector func)
        {
            for (float t1 = 0; t1 < 1;)
            {
                func(Vector3.Lerp(startValue, endValue, t1));
                yield return null;
                t1 += Time.deltaTime / forTime;
            }
            func(endValue);
        }

        /// <summary>
        /// Unscaled time keeps this running while Time.timeScale is 0.
        /// </summary>
        public static IEnumerator UniversalTimeLerp(float startValue, float endValue, float forTime, changeParametr func)
        {
            for (float t1 = 0; t1 < 1;)
            {
                func(Mathf.Lerp(startValue, endValue, t1));
                yield return null;
                t1 += Time.unscaledDeltaTime / forTime;
            }
            func(endValue);
        }

        //передайте в waitSecond float.MaxValue to never run procedure
        public static IEnumerator DoAfterSeconds(float waitSecond, procedure proc)
        {
            // A wait at or above half of float.MaxValue ends the coroutine at once without calling
            // proc.
            if (waitSecond >= float.MaxValue / 2)
                yield break;

            yield return new WaitForSeconds(waitSecond);
            proc();
        }

        private static readonly float kEpsilonNormalSqrt = 1e-15F;

        private static float Dot(Vector2 lhs, Vector2 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y;
        }

        private static float Angle(Vector2 from, Vector2 to)
        {
            // Near-zero vectors give 0 instead of dividing by zero; the clamp keeps rounding error
            // inside the domain of Acos.
            float denominator = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (denominator < kEpsilonNormalSqrt)
                return 0F;
            float dot = Mathf.Clamp(Dot(from, to) / denominator, -1F, 1F);
            return Mathf.Acos(dot) * Mathf.Rad2Deg;
        }

        private static float SignedAngle(Vector2 from, Vector2 to)
        {
            float unsignedAngle = Angle(from, to);
            // Sign of the 2D cross product; Mathf.Sign gives 1 for 0, so parallel and opposite
            // vectors count as positive.
            float sign = Mathf.Sign(from.x * to.y - from.y * to.x);
            return unsignedAngle * sign;
        }

        private static Vector2 baseV = new Vector2(-Mathf.Sin(Mathf.Deg2Rad * 22.5F), 1);
        public static float AngleByVector(Vector2 delta)
        {
            // Maps the signed angle from baseV, -180..180, onto 0..8, growing as delta turns
            // clockwise: delta along baseV gives 4, delta opposite gives angle 180 and so 0.
            return (180 - SignedAngle(baseV, delta)) / 360f * 8;
        }

        public static bool IsPeopleTypesEqual(E_PEOPLE_TYPE typeA, E_PEOPLE_TYPE typeB)
        {
            if (typeA == typeB)
            {
                return true;
            }

            return false;
        }


        // вычисление направления по вектору взгляда
        // vector - вектор взгляда, в системе координат изометрической карты
        // функция вычисляется так, чтобы длина vector была равна 1/(cos(alpha))
        private static float sqrt2 = Mathf.Sqrt(2);
        public static Quaternion DirectionByVector2(Vector2 vector)
        {


            // y is scaled by sqrt2 into z so the rotation lies in the x–z plane; Vector2.left
            // converts to (-1, 0, 0).
            Vector3 vector3 = new Vector3(vector.x, 0, vector.y * sqrt2);

            // get rotation of 2d vector (x,z) in plane (x,z)
            // by default use vector(-1, 0, 0)
            var rotation = Quaternion.FromToRotation(Vector2.left, vector3);
            return rotation;
        }

        /// <summary>
        /// Cotangent of 35.7 degrees, computed once when the type loads.
        /// </summary>
        public static readonly float PlaneAngle = 1f / Mathf.Tan(Mathf.Deg2Rad * 35.7f);
    }
}
