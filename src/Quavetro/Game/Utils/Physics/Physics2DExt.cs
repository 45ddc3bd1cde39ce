/*
 * Extension on a Vector2 start point: it linecasts to an end point against one named layer and
 * returns the game object of each collider hit.
 */
using System.Linq;
using UnityEngine;
namespace Quavetro.Game.Utils.Physics
{
  public static class Physics2DExt
  {
    public static System.Collections.Generic.ICollection<GameObject> Linecast( this Vector2 start, Vector2 end, string layerName )
    {
      var hits = Physics2D.LinecastAll( start, end, 1 << LayerMask.NameToLayer( layerName ) );
      return hits.Select( hit => hit.collider.gameObject ).ToArray();
    }
  }
}
