public class EnemyDefinition
{
    /// <summary>
    /// This is the external/general/friendly ID
    /// </summary>
    public string friendlyID;
    /// <summary>
    /// An array of external item IDs
    /// </summary>
    public int[] weaponExternalID;
    /// <summary>
    /// This is the specific skin for this enemy
    /// </summary>
    public string skinGroup;
    /// <summary>
    /// This is the pre-mapped string that determines this enemy's damage type
    /// </summary>
    public string damageReceiveString;
}
