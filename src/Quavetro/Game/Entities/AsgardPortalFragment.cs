/*
 * One portal piece keyed by an item id; Show makes it visible as a ghost and Activate shows it in
 * its normal look, both through DecoratorPortalPiece when present.
 */
using UnityEngine;

using Quavetro.Game.Teams;

namespace Quavetro.Game.Entities
{
  public class AsgardPortalFragment : MonoBehaviour
  {
    [SerializeField]
    [Engine.Attributes.FieldName("Item Id")]
    private string itemId = "NULL";

    public string ItemId
    {
      get { return itemId; }
    }
    
    public void Show(bool isVisible = true)
    {
      gameObject.SetActive(isVisible);
      
      var o = GetComponent<DecoratorPortalPiece>();
      if (o != null)
        o.SetToGhost();
    }

    public void Activate(bool isActive)
    {
      gameObject.SetActive(isActive);
      
      // Hiding leaves the current look unchanged.
      if (isActive)
      {
        var o = GetComponent<DecoratorPortalPiece>();
        if (o != null)
          o.SetToNormal();
      }
    }
  }
}
