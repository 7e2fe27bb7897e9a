// Stand-in for the Fabric audio middleware's FabricManager: nothing sounds and no audio asset is loaded.
namespace Fabric
{
	public class FabricManager
	{
		private static readonly FabricManager instance = new FabricManager();

		public static FabricManager Instance
		{
			get { return instance; }
		}

		public void Stop(float fadeOutTime)
		{
		}

		public void LoadAsset(string prefabName, string path)
		{
		}

		public void UnloadAsset(string name, bool destroy)
		{
		}
	}
}
