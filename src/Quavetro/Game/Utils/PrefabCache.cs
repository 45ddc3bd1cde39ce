/*
 * Keeps one inactive instance per prefab name under a shared root object that is created on the
 * first successful Add. Get returns the cached instance or null, and Clear destroys the root and
 * every cached instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Quavetro.Game;
using Quavetro.Game.Buildings;
using Engine;

namespace Quavetro.Game.Utils
{
  public class PrefabCache
  {
    private GameObject mRootObject;
    private Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();

    public PrefabCache()
    {
    }

    public GameObject Get( string prefabName )
    {
      GameObject go;
      if ( mPrefabs.TryGetValue( prefabName, out go ) )
        return go;
      return null;
    }

    /// <summary>
    /// Returns true if the name is already cached or was loaded now; a failed load returns false
    /// and caches nothing, so a later Add retries it.
    /// </summary>
    public bool Add( string prefabName )
    {
      if ( mPrefabs.ContainsKey( prefabName ) )
        return true;

      GameObject prefab = Utility.CreateInstance( prefabName, null );
      if ( prefab == null )
        return false;

      if ( mRootObject == null )
        CreateRootObject();

      prefab.transform.parent = mRootObject.transform;
      prefab.SetActive( false );

      mPrefabs.Add( prefabName, prefab );

      return true;
    }

    public void Clear()
    {
      if ( mRootObject != null )
      {
        UnityEngine.Object.Destroy( mRootObject );
        mRootObject = null;
      }

      foreach ( var iter in mPrefabs )
      {
        if ( iter.Value != null )
          UnityEngine.Object.Destroy( iter.Value );
      }
      mPrefabs.Clear();
    }

    public void CreateCache()
    {
      // Walks castle part places from Citadel up to value 4 and materials from Wood up to value 2,
      // with qualities 1 to 3 and levels 10 to 100 in steps of 10, so each place and material pair
      // adds 30 prefab names.
      for( var place = CastlePartPlace.Citadel; ( int )place < 5; ++place )
      {
        for( var material = CastlePartMaterial.Wood; ( int )material < 3; ++material )
        {
          for( int quality = 1; quality <= 3; ++quality )
          {
            for( int level = 10; level <= 100; level += 10 )
            {
              Add( Buildings.CastlePart.GetPrefabName( place, material, quality, level ) );
            }
          }
        }
      }
    }

    private void CreateRootObject()
    {
      mRootObject = new GameObject( "PrefabCache" );

      if ( Kernel.GameSystem != null )
        mRootObject.transform.parent = Kernel.GameSystem.SystemObject.transform;
    }
  }
}
