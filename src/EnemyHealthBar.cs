/*
 * Drives a pooled world-space health bar over a character. Init records the starting health
 * fraction, and Update eases the shown fraction toward targetHealth. While a visibility timer
 * runs, Update keeps the bar above the character's head and writes a clamped value into each
 * material's _Value. When the timer runs out and no character is attached, the bar returns itself
 * to the pool. Init resets the shield animation only after Start has cached the
 * TimelineController.
 */
using UnityEngine;

public class EnemyHealthBar : MonoBehaviour, IPoolRecycleable
{
    private CharController character;
    private ZALVATIA.TimelineController shieldController;
    private HUD_3DHUDWorldPositioner positioner;
    private float currHealth;
    private float healthTweenSpeed;
    private float currMaterialValue;
    private float healthBarTimer;
    private bool showShield;
    private Vector3 rootOffset;

    #region IPoolRecycleable

    void IPoolRecycleable.PoolObject_Warmup()
    {
    }

    void IPoolRecycleable.PoolObject_Start()
    {
        // Clearing the cached head offset makes Update recompute it for the next character this
        // reused bar follows.
        rootOffset = Vector3.zero;
        Start();
    }

    void IPoolRecycleable.PoolObject_OnDestroy()
    {
    }

    #endregion

    public float targetHealth { private get; set; }

    public void Init(Health h, CharController c)
    {
        character = c;

        // A zero max health would divide by zero, so the bar starts empty instead; for example, 30
        // of 120 health gives 0.25.
        if (h.MaxHealth > 0)
        {
            currHealth = h.health / h.MaxHealth;
            targetHealth = h.health / h.MaxHealth;
        }
        else
        {
            currHealth = 0;
            targetHealth = 0;
        }

        gameObject.transform.localPosition = new Vector3(0.65f, 2.0f, 0.0f);
        gameObject.transform.localScale = new Vector3(0.13f, 0.13f, 0.13f);
        gameObject.transform.rotation = Quaternion.identity;
        healthTweenSpeed = 2f;
        healthBarTimer = 0f;

        if (shieldController)
        {
            shieldController.PlayRange("blank");
        }
    }

    void Start()
    {
        showShield = false;
        shieldController = GetComponent<ZALVATIA.TimelineController>();
        positioner = GetComponent<HUD_3DHUDWorldPositioner>();
        // No clamped value (-0.10 to 0.999) can equal this, so the first Update always writes the
        // material.
        currMaterialValue = -999;
    }

    public void DetachFromEnemy()
    {
        character = null;
        rootOffset = Vector3.zero;
        positioner.worldTargetAdjust = Vector3.zero;
        positioner.screenPosAdjust = Vector3.zero;
    }

    void Update()
    {
        if (targetHealth != currHealth)
        {
            // At speed 2, the bar moves at most 2 * deltaTime per frame, so a full-to-empty drop
            // takes 0.5 s.
            currHealth = Mathf.MoveTowards(currHealth, targetHealth, healthTweenSpeed * Time.deltaTime);

            // Any change while below full health keeps the bar visible for 1.5 s, but once both
            // values reach zero the timer drops to 0.25 s so an emptied bar disappears quickly.
            if (targetHealth < 0.999f)
                healthBarTimer = 1.5f;

            if (targetHealth <= 0 && currHealth <= 0)
                healthBarTimer = 0.25f;
        }

        // Update position.
        if (positioner && healthBarTimer > 0.0f)
        {
            transform.rotation = Quaternion.identity;
            if (character != null)
            {
                // Head offset from the root is calculated once, with a little extra height.
                if (rootOffset == Vector3.zero)
                {
                    rootOffset = character.GetHeadPos() - character.GetGameRootPos();
                    rootOffset.y += 0.5f;
                }
                Vector3 targetPos = character.GetGameRootPos() + rootOffset;
                positioner.SetWorldTargetPositionAndUpdate(targetPos, true);
            }
        }

        // Caps at 0.999, lifts any remaining health to at least 0.05, and sends -0.10 when empty;
        // for example, 0.02 becomes 0.05 and 0 becomes -0.10.
        var healthValToSendToMaterial = Mathf.Min(currHealth, 0.999f);
        if (currHealth > 0.0f)
            healthValToSendToMaterial = Mathf.Max(0.05f, healthValToSendToMaterial);
        if (healthValToSendToMaterial <= 0.0f)
            healthValToSendToMaterial = -0.10f;

        if (healthValToSendToMaterial != currMaterialValue)
        {
            foreach (var curMaterial in gameObject.GetComponent<Renderer>().materials)
            {
                curMaterial.SetFloat("_Value", healthValToSendToMaterial);
            }
            currMaterialValue = healthValToSendToMaterial;
        }

        if (healthBarTimer > 0.0f)
        {
            healthBarTimer -= Time.deltaTime;
        }

        MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (var r in renderers)
        {
            r.enabled = healthBarTimer > 0.0f;
        }

        // After DetachFromEnemy clears the character and the timer runs out, the bar hands itself
        // back to the object pool.
        if (healthBarTimer <= 0.0f && character == null)
        {
            SceneManager.ObjectPools.Destroy(gameObject);
        }
    }

    public void FlashShield()
    {
        showShield = true;
        if (shieldController)
            shieldController.PlayRange("flash");
    }

    public void ShowShield()
    {
        showShield = true;
        if (shieldController)
            shieldController.PlayRange("idle");
    }

}
