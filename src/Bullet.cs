/*
 * A homing projectile that moves toward its target each frame. Once within one unit, it deals
 * Damage through the first matching health component and destroys itself. DeleteBullets lets a
 * dying object remove the bullets still chasing it. prefab must be assigned before any unit fires.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public GameObject target;
    public int Speed = 20;
    public float Damage = 1;
    public static GameObject prefab;

    public static void DeleteBullets(GameObject target)
    {
        var bullets = GameObject.FindGameObjectsWithTag("Bullet");
        foreach (GameObject b in bullets)
        {
            if(b.GetComponent<Bullet>().target == target)
            {
                Destroy(b);
            }
        }
    }

    private float AngleBetween(Vector3 a, Vector3 b)
    {
        if (a.z < b.z) return Vector3.Angle(a - b, Vector3.right);
        else return -Vector3.Angle(a - b, Vector3.right);
    }
    void Update()
    {
        Vector3 direction = target.transform.position - this.transform.position;
        transform.rotation = Quaternion.Euler(new Vector3(0, AngleBetween(target.transform.position, this.transform.position), 90));
        this.transform.position += direction.normalized * Speed * Time.deltaTime;
        // direction is measured before this frame's move, so the hit is detected one frame after
        // the bullet closes within one unit.
        if(direction.sqrMagnitude < 1)
        {
            GameObject tg = target;
            target = null;
            // Only the first matching component in this order takes the damage; the Player object
            // also carries an EnergyTruc, so it is damaged as Player.
            if (tg.TryGetComponent(out Ally_Behaviour ally))
            {
                ally.RemoveLife(Damage);
                
            } else if (tg.TryGetComponent(out Enemy_Behaviour enemy))
            {
                enemy.RemoveLife(Damage);
            }
            else if (tg.TryGetComponent(out Robot robot))
            {
                robot.RemoveLife(Damage);
            }
            else if (tg.TryGetComponent(out Player player))
            {
                player.RemoveLife(Damage);
            }
            else if (tg.TryGetComponent(out EnergyTruc truc))
            {
                truc.RemoveLife(Damage);
            }



            Destroy(this.gameObject);
        }
    }
}
