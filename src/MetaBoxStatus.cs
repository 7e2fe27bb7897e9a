/// <summary>
/// The status of one box of a stage, as the server sends it.
/// </summary>
public class MetaBoxStatus
{
}
