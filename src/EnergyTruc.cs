/*
 * Holds health and energy data for a structure. Resources_Handling sums EnergyGeneration and
 * EnergyUsage, while Bullet and the repair bay call RemoveLife and Heal.
 */
using UnityEngine;

public class EnergyTruc : MonoBehaviour
{
	public int EnergyGeneration;
	public int EnergyUsage;

	public int Life;
	public int MaxLife;

	public void RemoveLife(float damage)
	{
		Life -= (int)damage;
		if (Life <= 0) Destroy(gameObject);
	}

	public void Heal(int amount)
	{
		Life += amount;
		if (Life > MaxLife) Life = MaxLife;
	}

	public bool Useabled()
	{
		return true;
	}

	void OnDestroy()
	{
		Bullet.DeleteBullets(gameObject);
	}
}
