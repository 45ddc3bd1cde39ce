/*
 * Unity property attribute holding one name string, set by the constructor and read through Name.
 */
using UnityEngine;
namespace Engine.Attributes
{
  public class FieldNameAttribute : PropertyAttribute
  {
    private string mName = string.Empty;

    public FieldNameAttribute( string theName )
    {
      this.mName = theName;
    }

    public string Name
    {
      get { return mName; }
    }
  }
}
