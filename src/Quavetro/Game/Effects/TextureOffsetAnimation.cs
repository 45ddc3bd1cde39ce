/*
 * Scrolls a renderer's main texture offset along one axis while a coroutine runs. With auto set,
 * scrolling starts and stops as the renderer becomes visible or invisible.
 */
using UnityEngine;
using System.Collections;

namespace Quavetro.Game.Effects
{
  public class TextureOffsetAnimation : MonoBehaviour
  {
    public enum Direction { TOP_DOWN = 0, LEFT_RIGHT = 1 };

    public Direction direction;

    bool isPlay = false;
    public float scrollSpeed = 1.0f;

    public bool auto = true;

    public void Play()
    {
      StartCoroutine(Run());
    }

    public void Stop()
    {
      isPlay = false;
    }

    IEnumerator Run()
    {
      isPlay = true;
      while (isPlay)
      {
        // Scaled by frame time, so the offset moves scrollSpeed units per second. Stop only clears
        // the flag, and the loop ends at its next check.
        float offset = Time.deltaTime * scrollSpeed;

        if (direction == Direction.LEFT_RIGHT)
        {
          GetComponent<Renderer>().material.mainTextureOffset += new Vector2(offset, 0);
        }
        else
        {
          GetComponent<Renderer>().material.mainTextureOffset += new Vector2(0, offset);
        }
        yield return new WaitForEndOfFrame();
      }
    }

    void OnBecameVisible()
    {
      if (auto)
        Play();
    }

    void OnBecameInvisible()
    {
      if (auto)
        Stop();
    }

  }
}
