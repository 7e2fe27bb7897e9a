/*
 * Assign installs the stored asset as the global light probes when it is a LightProbes asset.
 * Destroying the object clears both global light probes and lightmaps, in the editor too, because
 * of ExecuteInEditMode.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class LightProbeHelper : MonoBehaviour {
    public Object               probeAsset     = null;
    private string              probeAssetPath = string.Empty;

    public void Assign() {
        if(probeAsset != null) {
            var lightProbes = probeAsset as LightProbes;

            if(lightProbes != null) {
                LightmapSettings.lightProbes = lightProbes;
            }
        }
    }

    public void OnDestroy() {
        // 씬 상태를 초기화 해주자.
        LightmapSettings.lightProbes = null;
        LightmapSettings.lightmaps = null;
    }
}
