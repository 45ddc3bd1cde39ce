/*
 * Swaps a chest sprite between open and closed and records which one is showing in IsOpen. Show
 * and Hide act only when the state changes, so repeated calls do nothing. The close sound plays
 * only when Hide actually closes the chest.
 */
using UnityEngine;
using UnityEngine.UI;


using Engine.Storage;

using Quavetro.Game.Base;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Quavetro.Game.Actors;
using Quavetro.Game.Items;
using Quavetro.Game.Players;

using static Quavetro.Game.Kernel;
using Quavetro.Game.UI.Forms;

namespace Quavetro.Game.Entities
{
  #region class ChestObject

  public class ChestObject : ActiveElement
  {
    #region variables
    public Sprite openChest;
    public Sprite closeChest;

    public SpriteRenderer spriteRenderer;
    
    #endregion

    #region Properites

    /// <summary>
    /// PressChest reads this flag as a sign that the chest is in use.
    /// </summary>
    bool mIsOpen = false;
    public bool IsOpen => mIsOpen;

    public void Show()
    {
      if (!mIsOpen)
      {
        mIsOpen = true;

        if (spriteRenderer != null) spriteRenderer.sprite = openChest;
      }
    }

    public void Hide()
    {
      if (mIsOpen)
      {
        mIsOpen = false;

        SoundManager.Play("chest_close", false, 0.5f, transform, false);

        if (spriteRenderer != null) spriteRenderer.sprite = closeChest;
      }
    }
    #endregion
  }

  #endregion
}
