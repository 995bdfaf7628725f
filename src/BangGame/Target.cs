using UnityEngine;
using System.Collections;
using UnityEngine.Events;
namespace BangGame
{
    public class Target : MonoBehaviour
    {
        public UnityEvent Effect; // эффект, который возникает при нажати
        // движение объекта
        // его позиция по отношению к тому, где он создался
        public Vector3 Delta = new Vector3(0, 1);
        // скорость
        public float Speed = 1;
        public bool isBlockPlace = true; // блокирует ли этот тип мишени целиковое поле
        public bool isBlastResist; // защищает ли мишень от взрыва
        private TargetController controller; // ссылка на контроллер
        protected BangGameController gameController; // ссылка на контроллер игры
        private int PlaceIndex; // номер в конроллере
        protected Vector3 startPosition; // начальная позиция объекта

        // инициализация объеккта, _controller - контроллер, в котором объект был создан
        // _placeIndex - индекс в контроллерее, где этот объект был создан
        public void ControllerStart(TargetController _controller, int _placeIndex, float startPause = 0)
        {
            // Start position is captured before the pause so the slide and the wait are measured
            // from the spawn point.
            startPosition = transform.position;
            controller = _controller;
            gameController = controller.GetComponent<BangGameController>();
            PlaceIndex = _placeIndex;
            StartCoroutine(Life(startPause));
        }
        // вызов для всех бласт мишеней разрывателя
        public void Blasting()
        {
            // Every live target is hit, the one calling this included. Each one decides in OnBlast
            // whether to react.
            Target[] lastTargets = FindObjectsOfType<Target>();
            foreach (Target T in lastTargets)
                T.OnBlast();
        }
        // жизненный цикл объекта от появления до прищельности 
        private IEnumerator Life(float startPause)
        {
            // The collider stays off during the start pause, so a target queued behind others
            // cannot be tapped before its turn.
            Collider2D myColider = GetComponent<Collider2D>();
            myColider.enabled = false;
            yield return new WaitForSeconds(startPause);
            myColider.enabled = true;
            // движение мишени
            yield return Move(startPosition + Vector3.Scale(Delta, transform.localScale), Speed * transform.localScale.y);
            // Speed is read here after Move has rescaled it.
            yield return new WaitForSeconds(2 / Speed);
            // The collider is off before the exit so a leaving target no longer counts as a tap.
            // It is off already if a tap freed the place, which another target may hold by now.
            bool isTapped = !myColider.enabled;
            myColider.enabled = false;
            yield return Final();
            // освобождение слота, если не был нажат на мишень
            if (!isTapped)
                FreePlace();
            Destroy(gameObject);
        }
        protected virtual IEnumerator Final()
        {
            yield break;
        }
        // событие при нажатии на объект
        private void OnMouseDown()
        {
            // The effect fires before the place is freed and the collider is disabled. A second
            // tap cannot reach it after this frame.
            Effect.Invoke();
            FreePlace();
            GetComponent<Collider2D>().enabled = false;
            // The object stays for 8 seconds so the effect can play out. Its Life coroutine still
            // runs until then.
            Destroy(gameObject, 8);
        }
        // освобождение слота
        // Only a blocking target took it. Where a non-blocking one stands, a blocking one may hold it.
        protected void FreePlace()
        {
            if (isBlockPlace)
                controller.FreePlace(PlaceIndex);
        }
        // движение в сторону
        protected virtual IEnumerator Move(Vector3 to, float speed)
        {
            Vector3 start = transform.position; // начальное положение
            // This divides the Speed field itself, so t goes from 0 to 1 at Speed per unit of
            // distance. The field keeps the divided value afterwards.
            Speed /= (start - to).magnitude; // отностиельно его приодлевается скорость
                                             // чтобы перемещение занимало постоянный момент времени
            for (float t = 0; t < 1;)
            {
                transform.position = Vector3.Lerp(start, to, t); // линейная интерполяция
                yield return null;
                t += Time.deltaTime * Speed;
            }
            // This snaps to the exact target, because the last frame can overshoot t = 1.
            transform.position = to;
        }
        // реакция на взрыв
        protected virtual void OnBlast()
        {
            // Resistant targets stay put, and so do those already tapped or not yet out (collider
            // off). All others react exactly as if tapped.
            if (!isBlastResist && GetComponent<Collider2D>().enabled)
            OnMouseDown(); // нажимается
        }
        // движение на конец экрана(с увеличением скорости) при ложном нажатии
        public void MoveOnDead(float speed)
        {
            // Stopping Life also cancels its FreePlace call at the end, so the place is released
            // only if a tap already did it.
            StopAllCoroutines(); // отмена всех сопрограмм, чтобы разрывные появлялись без сопутствующих эффектов
            // Speed starts 0.09 below the top and climbs to it.
            StartCoroutine(MoveLeft(speed - 0.09f, speed)); // запуск перемещения на конец с заданной начальной скоростью
                                                            // и ограниченной максимальной
        }
        protected virtual IEnumerator MoveLeft(float startSpeed, float topSpeed)
        {
            float speed = startSpeed; // скорость
            Vector3 start = transform.position; // начальное положение
            // The exit point is 50 units to the left of where the target is now, whatever its
            // scale.
            Vector3 to = transform.position + Vector3.left * 50; // цель в 50 метрах от начала
            for (float t = 0; t < 1;)
            {
                transform.position = Vector3.Lerp(start, to, t); // линейная интерполяция
                if (speed < topSpeed)
                {
                    // The increase per second equals (top - start), so the top is reached after
                    // about one second. For example 0.91 rises to 1.0.
                    speed += (topSpeed - startSpeed) * Time.deltaTime;
                }
                yield return null;
                t += Time.deltaTime * speed;
            }
            transform.position = to;
        }
    }
}
