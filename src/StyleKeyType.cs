/// <summary>
/// Two key styles, Normal as 0 and Long as 1, so default(StyleKeyType) is Normal.
/// </summary>
public enum StyleKeyType
{
    Normal = 0,
    Long
}
