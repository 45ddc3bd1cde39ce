/*
 * Drives a scene's portal object. Start gathers the fragment children once and mirrors the team's
 * found fragment ids onto them. It also shows ghost fragments for items the player carries. When
 * the player's actor enters the trigger, carried fragment items are removed and handed to the
 * team, and the team's OnPortalFragmentActivate event calls back to light the matching fragment
 * and, once assembled, open the portal after two seconds. A polling timer watches for the point
 * where one fragment is still missing, then strikes down a troop and later spawns another. The
 * fragments list, isHellAwake and the sound handle are shared by these paths.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

using Quavetro.Game.Teams;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Effects;
using Quavetro.Game.Settings;
using Quavetro.Game.Players;
using Quavetro.Game.UI;
using Quavetro.Game.Stories;

using Engine;
using Engine.UI;
using Engine.Attributes;
using Engine.Audio;

namespace Quavetro.Game.Entities
{
  [RequireComponent(typeof(Collider2D))]
  public class AsgardPortal : MonoBehaviour
  {
    const float updfatePeriod = 3f;

    /// <summary>
    /// Counts down by frame time and starts at zero, so the first search runs on the second frame
    /// and then about every three seconds.
    /// </summary>
    private float updateTimer;
    /// <summary>
    /// Set once the hell sequence has fired or its troop already exists, so CheckPortalFragments
    /// stops trying.
    /// </summary>
    private bool isHellAwake;
    private List<AsgardPortalFragment> fragments = new List<AsgardPortalFragment>();

    [FieldName("Portal pieces")]
    [SerializeField]
    private Transform portalPieces = null;
    [SerializeField]
    [FieldName("Assembled portal")]
    private List<Transform> portalAssembled = null;
    [SerializeField]
    [FieldName("Opening portal")]
    private List<Transform> portalOpening = null;

    /// <summary>
    /// Handle of the fragment sound while it plays; a non-null value blocks a second play, and the
    /// handle is cleared when the sound stops.
    /// </summary>
    private AudioPlayer mFragmentSound = null;

    public int FragmentCount
    {
      get { return fragments.Count; }
    }

    void Start()
    {
      // Includes inactive children, so hidden fragments are found; this must run before
      // UpdateFragments, which works on this list.
      gameObject.GetComponentsInChildren<AsgardPortalFragment>(true, fragments);

      UpdateFragments();

      foreach (var item in portalOpening)
        item.gameObject.SetActive(false);

      // Runs after UpdateFragments so only fragments the team has not yet found can turn into
      // ghosts.
      SearchFragmentItems();
      ShowPortal(Kernel.GameSession.Actors.Player.Team.IsPortalAssembled);

      Kernel.GameSession.Actors.Player.Team.OnPortalFragmentActivate += ActivateFragment;
    }

    void Update()
    {
      if (updateTimer < 0)
      {
        SearchFragmentItems();
        updateTimer = updfatePeriod;

        CheckPortalFragments();
      }
      else
        updateTimer -= Time.deltaTime;
    }

    void OnDestroy()
    {
      fragments.Clear();
      // The chain is checked link by link so unsubscribing does not throw if the session or player
      // is gone during teardown.
      if (Kernel.GameSession != null && Kernel.GameSession.Actors != null &&
          Kernel.GameSession.Actors.Player != null && Kernel.GameSession.Actors.Player.Team != null)
        Kernel.GameSession.Actors.Player.Team.OnPortalFragmentActivate -= ActivateFragment;
      
      if (mFragmentSound != null)
      {
        mFragmentSound.StopEvent -= OnFragmentSoundStop;
        mFragmentSound.Stop();
        mFragmentSound = null;
      }
    }
    
    /// <summary>
    /// Hides every fragment, then re-shows those whose ItemId is in the team's PortalFragmentIds;
    /// ids with no matching child are ignored.
    /// </summary>
    public void UpdateFragments()
    {
      foreach (var item in fragments)
        item.gameObject.SetActive(false);

      var ids = Kernel.GameSession.Actors.Player.Team.PortalFragmentIds;
      foreach (var id in ids)
      {
        foreach (var f in fragments)
        {
          if (f.ItemId == id)
            f.gameObject.SetActive(true);
        }
      }
    }

    void SearchFragmentItems()
    {
      var player = Kernel.GameSession.Actors.Player;
      if (player == null)
        return;
      
      foreach (var fragment in fragments)
      {
        // Only hidden fragments with a real id, whose item the player holds, become ghosts; active
        // fragments are left as they are.
        if (!fragment.gameObject.activeSelf && 
            fragment.ItemId != "NULL" &&
            player.GetItemCountEx(fragment.ItemId) > 0)
        {
          fragment.gameObject.SetActive(true);
          fragment.Show();
        }
      }
    }
    
    /// <summary>
    /// Called from the trigger; each fragment whose item the player holds is passed to
    /// ActivateFragmentItem.
    /// </summary>
    void ActivateFragmentItems()
    {
      var player = Kernel.GameSession.Actors.Player;
      if (player == null)
        return;

      foreach (var fragment in fragments)
      {
        if (fragment.ItemId != "NULL" && player.GetItemCountEx(fragment.ItemId) > 0)
          ActivateFragmentItem(fragment.ItemId);
      }
    }
    
    /// <summary>
    /// Handler for the team's OnPortalFragmentActivate event, matched against every fragment by
    /// ItemId.
    /// </summary>
    void ActivateFragment(string itemId)
    {
      foreach (var fragment in fragments)
      {
        if (fragment.ItemId == itemId)
        {
          fragment.Activate(true);
          
          // Only one fragment sound plays at a time; OnFragmentSoundStop clears the handle so the
          // next activation can play it again.
          if (mFragmentSound == null)
          {
            mFragmentSound = Kernel.SoundManager.Play("recovery_artifact");
            mFragmentSound.StopEvent += OnFragmentSoundStop;
          }
          
          // Checked for each matching fragment, so the portal opens two seconds after the fragment
          // that completes it.
          if (Kernel.GameSession.Actors.Player.Team.IsPortalAssembled)
          {
            StartCoroutine(OpenPortal(2.0f));
          }
        }
      }
    }
    
    void OnFragmentSoundStop(AudioPlayer player)
    {
      player.StopEvent -= OnFragmentSoundStop;
      mFragmentSound = null;
    }

    void ActivateFragmentItem(string itemId)
    {
      var player = Kernel.GameSession.Actors.Player;
      if (player == null)
        return;

      // The team is told only when an item was actually removed, so a missing item changes
      // nothing.
      var num = player.RemoveItemEx(itemId);
      if (num > 0)
      {
        player.Team.ActivatePortalFragment(itemId);
        if (Kernel.GameSession.IsMultiplayer)
          Kernel.Multiplayers.ActivatePortalFragment(itemId);
      }
    }

    void CheckPortalFragments()
    {
      // In multiplayer only the scene owner runs this, and nothing happens once hell is awake or
      // fragment ID_947 is found.
      if (isHellAwake ||
          (Kernel.GameSession.IsMultiplayer && !Kernel.Multiplayers.IsSceneOwner()) ||
          Kernel.GameSession.Actors.Player.Team.IsPortalFragmentFound("ID_947"))
        return;

      // Fires when exactly one fragment is missing: with five fragment children, four found
      // fragments and a finished story line wake hell.
      if (Kernel.GameSession.Actors.Player.Team.PortalFragmentCount == FragmentCount - 1 &&
          IsHellStoryComplete())
        AwakeHell();
    }

    public bool AwakeHell()
    {
      var group = Kernel.GameSession.Fauna.GetGroup(Kernel.SceneLoader.location);
      if (group != null)
      {
        // An existing ID_6002 troop means hell is already awake; the flag is set and false is
        // returned without spawning.
        foreach (var troop in group)
        {
          if (troop.DataId == "ID_6002")
          {
            isHellAwake = true;
            Debug.Log("hell awake");
            return false;
          }
        }
        foreach (var troop in group)
        {
          // The first born ID_6001 troop is used; each creature takes a hit equal to its HpMax,
          // and pos ends as the last creature's position.
          if (troop.DataId == "ID_6001" && troop.Borned)
          {
            var pos = new Vector2(0.0f, 0.0f);
            foreach (var creature in troop)
            {
              pos = creature.Position;

              var hit = HitPool.AllocateHit(creature.HpMax);
              creature.GetHit(hit);
              HitPool.FreeHit(hit);
            }

            var effect = Kernel.Effects.CreateEffect("HellSmoke");
            if (effect != null)
            {
              // The smoke is placed three units below that position.
              var sheetPos = new Vector3(pos.x, pos.y - 3, 0);
              effect.transform.position = sheetPos;
              effect.Play();
            }

            isHellAwake = true;
            // The spawn comes four seconds later from the coroutine overload.
            StartCoroutine(AwakeHell(4.0f, pos));

            return true;
          }
        }
      }

      // Also reached when the location has no group or no born ID_6001 troop.
      return false;
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
      var go = collider.gameObject;
      var ab = go.GetComponentInChildren<Quavetro.Game.Actors.ActorBehaviour>();
      // Only the local player's actor triggers fragment use; other colliders are ignored.
      if (ab != null && ab.Actor == Kernel.GameSession.Actors.Player)
        ActivateFragmentItems();
    }

    IEnumerator OpenPortal(float waitTime)
    {
      yield return new WaitForSeconds(waitTime);

      foreach (var item in portalOpening)
      {
        item.gameObject.SetActive(true);
        var decorator = item.GetComponent<DecoratorPortal>();
        if (decorator != null)
          decorator.BurnPortal();
        // Queued once per opening item, each 1.5 seconds after that item is shown.
        Kernel.SoundManager.PlayDelayed("stone_door", 1.5f);
      }
    }

    IEnumerator AwakeHell(float waitTime, Vector2 position)
    {
      yield return new WaitForSeconds(waitTime);

      // Rechecked after the wait, since fragment ID_947 may have been found in the meantime.
      if (!Kernel.GameSession.Actors.Player.Team.IsPortalFragmentFound("ID_947"))
      {
        Debug.Log("AwakeHell");
        Kernel.GameSession.Fauna.CreateTemporaryTroop(Kernel.SceneLoader.location, 11, "ID_6002");
      }
    }

    /// <summary>
    /// Loose pieces and assembled transforms are always set to opposite visibility.
    /// </summary>
    private void ShowPortal(bool isOpen)
    {
      if (portalPieces != null)
        portalPieces.gameObject.SetActive(!isOpen); 
      foreach (var item in portalAssembled)
        item.gameObject.SetActive(isOpen); 
    }
    
    public void GoToAsgard()
    {
      var team = Kernel.GameSession.Actors.Player.Team;
      if (team != null)
        team.PortalState = Team.AsgardPortalState.Finished;

      // Achievements are granted here only in single player.
      if (Kernel.GameSession.IsMultiplayer)
        Kernel.Multiplayers.TeleportToAsgard();
      else
      {
        Kernel.GameSession.Statistics.AddAchievment(Kernel.GameSession.Actors.Player, AchievmentType.ID_6034);
        // The second achievement needs a current day of 100 or lower.
        if (Kernel.GameSession.GameTimer.CurrentDay < 101)
          Kernel.GameSession.Statistics.AddAchievment(Kernel.GameSession.Actors.Player, AchievmentType.ID_6035);
      }

      var sceneLoader = DContainer.Resolve<SceneLoader>();
      if (sceneLoader != null)
        sceneLoader.SwitchToScene(Game.Base.Location.Asgard);
    }

    /// <summary>
    /// Looks up teller ID_3116 in the player's story line, falling back to the team's; returns
    /// false if neither has it or if it is running with a pending KeyEvent.
    /// </summary>
    private bool IsHellStoryComplete()
    {
      var player = Kernel.GameSession.Actors.Player;
      if (player == null)
        return false;

      var teller = player.StoryLine != null ? player.StoryLine.FindTeller("ID_3116") : null;
      if (teller == null)
      {
        if (player.Team != null && player.Team.StoryLine != null)
          teller = player.Team.StoryLine.FindTeller("ID_3116");

        if (teller == null)
          return false;
      }

      if (teller.Run == true && teller.KeyEvent != null)
        return false;

      return true;
    }
  }
}
