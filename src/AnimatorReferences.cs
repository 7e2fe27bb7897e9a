/*
 * On its first Update, registers this object and its shield and crown prefabs with EnemyManager.
 * It then deactivates itself, so registration happens once per activation, and OnDestroy clears
 * all three registrations.
 */
using UnityEngine;

public sealed class AnimatorReferences : MonoBehaviour
{
	public Transform shieldPrefab;
	public Transform shieldPrefabCrew;
	public Transform crownPrefab;

	public AnimatorReferences() {}

	public void Update()
	{
		MonoSingletonAuto<EnemyManager>.Instance.RegisterCommonComponents( gameObject );

		MonoSingletonAuto<EnemyManager>.Instance.RegisterShieldPrefabs( shieldPrefab, shieldPrefabCrew );
		MonoSingletonAuto<EnemyManager>.Instance.RegisterCrown( crownPrefab );

		gameObject.SetActive( false );
	}

	public void OnDestroy()
	{
		// Clears only when ValidInstance reports a manager; otherwise Instance is not touched.
		if ( MonoSingletonAuto<EnemyManager>.ValidInstance() ) {
			MonoSingletonAuto<EnemyManager>.Instance.RegisterCommonComponents( null );
			MonoSingletonAuto<EnemyManager>.Instance.RegisterShieldPrefabs( null, null );
			MonoSingletonAuto<EnemyManager>.Instance.RegisterCrown( null );
		}
	}
}
