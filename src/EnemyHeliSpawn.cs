using UnityEngine;

public sealed class EnemyHeliSpawn : EnemyBaseSpawn
{
    private bool enemyCreated;
    public bool zoomCamera = true; // for DLCs that may have resets on the zoom values.

    protected override void CheckSpawningNewEnemy()
    {
        if (!enemyCreated)
        {
            hasShadow = false;

            if (EnemyManager.SpawnEnemy(this))
            {
                enemy.transform.parent = transform.parent;
                enemyCreated = true;

                // Check who is your daddy and what does he do...
                Transform searchParent = transform.parent;
                HelicopterBoss HELIBoss = null;
                while (HELIBoss == null && searchParent != null)
                {
                    HELIBoss = searchParent.GetComponent<HelicopterBoss>();
                    searchParent = searchParent.parent;
                }
                if (HELIBoss)
                {
                    Health h = enemy.GetComponent<Health>();
                    h.onDeathEvent += HELIBoss.IncrementStage;
                }

                // Turn off animation root motion.
                enemy.GetComponent<Animator>().applyRootMotion = false;

                Rigidbody rBody = enemy.gameObject.GetComponent<Rigidbody>();
                if (rBody)
                    Object.Destroy(rBody);

                // This is to ensure we can do the zoom effect (it's per script object, not enemy object
                if (zoomCamera)
                    CameraManager.ZoomTrackEnemy(enemy.GetComponent<CharController>(), 0.5f, 1.0f, 1.7f);
            }
        }
    }
}
