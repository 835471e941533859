using UnityEngine;

/// <summary>
/// An enemy's shot. Colliders tagged EnemyAttack carry it; what it hits takes power as damage.
/// </summary>
public class O_Arrow : MonoBehaviour
{
    public int power;

    Transform trans;
    Vector3 shotDir;
    float speed;

    void Awake()
    {
        trans = transform;
    }

    /// <summary>
    /// Boss shots are slower and bigger. The speeds are forces given for one physics step to a
    /// unit mass, so a shot flies at speed * fixedDeltaTime units a second.
    /// </summary>
    public void Init(EnemyAttackShotStruct tmpShot)
    {
        power = tmpShot.power;
        shotDir = tmpShot.shotDir.normalized;

        if (tmpShot.isBoss)
        {
            speed = SettingVar.enemyBossArrowSpeed * Time.fixedDeltaTime;
            trans.localScale = Vector3.one * SettingVar.enemyBossArrowScale;
        }
        else
        {
            speed = SettingVar.enemyArrowSpeed * Time.fixedDeltaTime;
            trans.localScale = Vector3.one * SettingVar.enemyArrowScale;
        }

        trans.position = tmpShot.shotPos;
        trans.up = shotDir;
    }

    void Update()
    {
        trans.position += shotDir * speed * Time.deltaTime;

        // Off once it is a tenth of the screen past any edge.
        Vector3 tmpViewPort = Camera.main.WorldToViewportPoint(trans.position);
        if (tmpViewPort.x < -0.1f || tmpViewPort.x > 1.1f || tmpViewPort.y < -0.1f || tmpViewPort.y > 1.1f)
        {
            gameObject.SetActive(false);
        }
    }
}
