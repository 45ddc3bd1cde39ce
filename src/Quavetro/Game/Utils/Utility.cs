/*
 * Loads prefabs by name through the ResourceReader registered as "Prefabs", which maps a name to a
 * Resources path, and creates instances of them. Every method returns null when the name has no
 * path or nothing loads from it. The CreateInstance overloads attach the new instance to a parent
 * only when one is given.
 */
using Engine;
using UnityEngine;
using UnityEngine.Networking;
namespace Quavetro.Game.Utils
{
  internal static class Utility
  {
    public static GameObject LoadPrefab( string thePrefabName )
    {
      var reader = Engine.DContainer.ResolveNamed<ResourceReader>( "Prefabs" );
      var path = reader.GetPath( thePrefabName );
      if ( string.IsNullOrEmpty( path ) )
        return null;
      var prefab = Resources.Load<GameObject>( path );
      return prefab;
    }

    public static GameObject CreateInstance( string thePrefabName, Vector3 thePosition, Quaternion theQuaternion, GameObject theParent = null )
    {
      var prefab = LoadPrefab( thePrefabName );
      if ( prefab == null )
        return null;

      // Without a parent, the instance is created at the root of the scene.
      var instance = theParent != null ? GameObject.Instantiate( prefab, thePosition, theQuaternion, theParent.transform ) : GameObject.Instantiate( prefab, thePosition, theQuaternion );
      return instance;
    }

    public static GameObject CreateInstance( string thePrefabName, GameObject theParent = null )
    {
      var prefab = LoadPrefab( thePrefabName );
      if ( prefab == null )
        return null;

      var instance = theParent != null ? GameObject.Instantiate( prefab, theParent.transform ) : GameObject.Instantiate( prefab );
      return instance;
    }
  }
}
