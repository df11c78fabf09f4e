/*
 * Drives an allied unit. Every two seconds it picks the nearest Enemy-tagged object within
 * ViewRange. Each frame it turns toward that target and fires a Bullet when the target is within
 * Range and the cooldown has passed; otherwise it walks toward the target if canMove is set.
 * Bullets deal damage through RemoveLife, and destroying the unit clears the bullets still aimed
 * at it.
 */
using UnityEngine;

public class Ally_Behaviour : MonoBehaviour
{
    public int Life;
    public int MaxLife;
    public float lastTick = -1;
    public int ViewRange;
    public float lastShoot = -1;
    public float Speed = 0.2f;
    public float timeBetweenShoot = 1.5f;
    public GameObject dead;
    public GameObject target;
    public int Range;
    public int damage = 1;
    public bool canMove;
    /// <summary>
    /// Returns a yaw in degrees that points the local +X axis from b toward a when both are at the
    /// same height; the sign flips depending on which side of b a lies along z.
    /// </summary>
    private float AngleBetween(Vector3 a, Vector3 b)
    {
        if (a.z < b.z) return Vector3.Angle(a - b, Vector3.right);
        else return -Vector3.Angle(a - b, Vector3.right);
    }

	private void OnDestroy()
	{
		// Bullet.Update reads its target every frame, so bullets aimed at this unit are removed
		// along with it.
		Bullet.DeleteBullets(gameObject);
	}

	public void RemoveLife(float damage)
    {
        // Fractional damage is truncated, so 1.9 removes 1.
        Life -= (int)damage;
        if (Life <= 0) Destroy(gameObject);
	}

    public void Heal(int amount)
    {
        Life += amount;
        // Clamps to MaxLife, so healing 5 at 48 of 50 gives 50.
        if (Life > MaxLife) Life = MaxLife;
    }

    void Update()
    {
        if(Time.time - lastTick > 2)
        {
            lastTick = Time.time;
            var enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach(GameObject en in enemies)
            {
                if((en.transform.position - this.transform.position).sqrMagnitude < ViewRange*ViewRange)
                {
                    if(target != null)
                    {
                        // An existing target is only swapped for a closer one, and it is kept even
                        // after it leaves ViewRange.
                        if((en.transform.position - this.transform.position).sqrMagnitude < (target.transform.position - this.transform.position).sqrMagnitude)
                        {
                            target = en;
                        }
                    }
                    else
                    {
                        target = en;
                    }
                }
            }
        }
        if(target != null)
        {
            Vector3 dir = target.transform.position - this.transform.position;
            dir.y = 0;
            transform.rotation = Quaternion.Euler(new Vector3(0, AngleBetween(target.transform.position, this.transform.position),0));
            if (dir.sqrMagnitude < Range * Range)
            {
                if (lastShoot + timeBetweenShoot < Time.time)
                {
                    lastShoot = Time.time;
                    var go = Instantiate(Bullet.prefab, this.transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity);
                    go.GetComponent<Bullet>().target = target;
                    go.GetComponent<Bullet>().Damage = damage;
                }
            }
            else if (canMove)
            {
                this.transform.position += dir.normalized * Speed * Time.deltaTime;
            }
        }
    }
}
