/// <summary>
/// Interface for objects that can release the atlas references they hold.
/// </summary>
public interface IAtlas
{
	void ReleaseAtlasReferences();
}
