/// <summary>
/// Display definition enum; Invalid is -1, so SD is 0 and HD is 1.
/// </summary>
public enum UIDefinition
{    
    Invalid = -1,    
    SD,
    HD,    
}
