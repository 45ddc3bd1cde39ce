/*
 * Cross-fades two sprite renderers: the object's own renderer is the base, and a child named
 * "second" fades in and out over it. A coroutine moves the child's alpha by iteration, fps times a
 * second. At each end of the fade it swaps the next sprite from spriteOrder, via firstOrder or
 * secondOrder, into whichever renderer is then hidden.
 */
using System.Collections;
using Quavetro.Game.Base;
using UnityEngine;

namespace Quavetro.Game.Effects
{
    public class AltarAnimation : InteractiveElement
    {
        // порядок чередвания спрайтов для первого и подстветки
        private int[] secondOrder = new[] {1,3,1};
        private int[] firstOrder = new[] {0,2,2};

        // спрайты
        public Sprite[] spriteOrder = new Sprite[4];

        // кол-во кадров в секунду
        public int fps = 60;

        // изменение альфа-канала за итерацию
        private float iteration = 1f;

        // скорость анимации
        public float speed = 1f;

        // таймер
        private float dt;

        // первый и втораой спрайты
        private SpriteRenderer first, second;

        // текущие позиции спрайтов
        private int currentFirst, currentSecond;

        // направление анимации
        private bool isForward;

        // текущее значениеальфа канала
        private float a;

        private void Start()
        {
            first = GetComponent<SpriteRenderer>();
            second = transform.Find("second").GetComponent<SpriteRenderer>();

            StartCoroutine(RunAnimation());

            // Integer division runs first, so 255 / 60 = 4, then 4 / 1f gives 4 per step. The
            // coroutine's first step already ran inside StartCoroutine, using the initial 1.
            iteration = (255 / fps / speed);
        }

        private IEnumerator RunAnimation()
        {
            while (true)
            {
                if (isForward)
                    a += iteration;
                else
                    a -= iteration;

                // At the top the fade turns back, and the base sprite changes while the child
                // covers it.
                if (a > 255f - iteration)
                {
                    isForward = false;
                    SetNewFirst();
                    a = 255f - iteration;
                }

                if (a < iteration)
                {
                    isForward = true;
                    SetNewSecond();
                    a = iteration;
                }

                second.color = new Color32(255, 255, 255, (byte) a);

                dt = 1f / fps;

                yield return new WaitForSeconds(dt);
            }
        }

        private void SetNewFirst()
        {
            // The index wraps once the next index reaches Length - 1, so with three entries it
            // goes 0, 1, 0, 1.
            if (currentFirst + 1 >= firstOrder.Length-1)
                currentFirst = 0;
            else
                currentFirst++;

            first.sprite = spriteOrder[firstOrder[currentFirst]];
        }

        private void SetNewSecond()
        {
            if (currentSecond + 1 >= secondOrder.Length-1)
                currentSecond = 0;
            else
                currentSecond++;

            second.sprite = spriteOrder[secondOrder[currentSecond]];
        }
    }
}
