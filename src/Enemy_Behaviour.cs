/*
 * A hostile unit that waits two seconds after spawning. After that, every two seconds it picks the
 * nearest EnergyTruc-tagged object within ViewRange, and each frame it turns toward it, firing
 * Bullets inside Range and moving toward it otherwise. A flying enemy with no target heads for the
 * world origin and is held at height 4. On death it can leave a dead prefab, and it clears the
 * bullets aimed at it.
 */
using UnityEngine;

public class Enemy_Behaviour : MonoBehaviour
{
    public int Life;
    public float lastTick = -1;
    public int ViewRange;
    public float lastShoot = -1;
    public float Speed = 0.2f;
    public float timeBetweenShoot = 1.5f;
    public GameObject dead;
    public GameObject target;
    public int Range;
    public float damage;
    private float timestart;
    public bool Flying;
    private void Start()
    {
        timestart = Time.time;
    }
    private void OnDestroy()
    {
        Bullet.DeleteBullets(gameObject);
    }
    private float AngleBetween(Vector3 a, Vector3 b)
    {
        if (a.z < b.z) return Vector3.Angle(a - b, Vector3.right);
        else return -Vector3.Angle(a - b, Vector3.right);
    }

    public void RemoveLife(float damage)
    {
        Life -= (int)damage;
        if (Life <= 0)
        {
            if(dead != null)
            {
                Instantiate(dead, this.transform.position, this.transform.rotation);
            }
            Destroy(gameObject);
        }
    }

    void Update()
    {
        // Grace period: nothing happens for the first two seconds after Start.
        if (Time.time - timestart < 2)
        {
            return;
        }
        if(Time.time - lastTick > 2)
        {
            lastTick = Time.time;
            var enemies = GameObject.FindGameObjectsWithTag("EnergyTruc");
            foreach(GameObject en in enemies)
            {
                if((en.transform.position - this.transform.position).sqrMagnitude < ViewRange*ViewRange)
                {
                    if(target != null)
                    {
                        if((en.transform.position - this.transform.position).sqrMagnitude < (target.transform.position - this.transform.position).sqrMagnitude)
                        {
                            target = en;
                        }
                    }
                    else
                    {
                        // Plays the alert sound only when a target is acquired from none and the
                        // radar (index 1) is fully built; this requires an AudioSource.
                        if(Player.instance.requiredScraps[1] == Player.instance.buildLevels[1])
                        {
                            GetComponent<AudioSource>().Play();
                        }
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
            // dir has y zeroed, so Range is checked on the horizontal plane; Range 5 compares
            // against 25.
            if (dir.sqrMagnitude < Range * Range)
            {
                // With timeBetweenShoot 1.5 and lastShoot 10, the next shot comes once Time.time
                // passes 11.5.
                if (lastShoot + timeBetweenShoot < Time.time)
                {
                    lastShoot = Time.time;
                    var go = Instantiate(Bullet.prefab, this.transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity);
                    go.GetComponent<Bullet>().target = target;
                    go.GetComponent<Bullet>().Damage = damage;
                } 
            }
            else
            {
                // Unlike allies, enemies always close in when the target is out of range.
                this.transform.position += dir.normalized * Speed * Time.deltaTime;
            }
        } else if (Flying)
        {
            Vector3 dir = Vector3.zero - this.transform.position;
            this.transform.position += dir.normalized * Speed * Time.deltaTime;
            transform.rotation = Quaternion.Euler(new Vector3(0, AngleBetween(Vector3.zero, this.transform.position), 0));
        }
        if (Flying)
        {
            // Applied after any move, so flying enemies stay at y = 4 wherever their target is.
            this.transform.position = new Vector3(this.transform.position.x, 4, this.transform.position.z);
        }
    }
}
