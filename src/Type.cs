// What a shop sells.
public enum Type
{
    SKINS
}
