/*
 * Unity property attribute that holds one name string, set once and exposed read-only.
 */
using UnityEngine;
namespace Engine.Attributes
{
  public class EventNameAttribute : PropertyAttribute
  {
    private string mName = string.Empty;

    public EventNameAttribute( string theName )
    {
      this.mName = theName;
    }

    public string Name
    {
      get { return mName; }
    }
  }
}
