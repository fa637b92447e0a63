/*
 * Raises the stats of four enemy templates toward the player party's averages. RebalanceEnemies
 * reads the party from the object tagged Player, averages six stats and writes a six-slot
 * balanceBonus array into each EntityData. Most slots are clamped so no bonus is negative. The
 * party is cached in the static players field, so a later call with no Player object in the scene
 * reuses the last party found.
 */
using UnityEngine;

public class EnemyBalancer : MonoBehaviour {

	public EntityData strongEnemy;
	public EntityData magicEnemy;
	public EntityData quickEnemy;
	public EntityData bossEnemy;

	public static Entity[] players = null;

	/// <summary>
	/// Integer mean, truncated: values 10 and 11 average to 10. An empty array gives 0.
	/// </summary>
	private int Average(Entity[] entities, System.Func<Entity, int> getValue) {
		if (entities.Length <= 0) {
			return 0;
		}
		int sum = 0;
		foreach (Entity e in entities) {
			sum += getValue(e);
		}
		return sum / entities.Length;
	}

	public void RebalanceEnemies() {
		GameObject obj = GameObject.FindGameObjectWithTag ("Player");
		if (obj != null) {
			players = obj.GetComponent<Player>().entities.ToArray();
		}
		if (players == null || players.Length <= 0) {
			Debug.Log ("No players could be found to balance against");
			return;
		}
		int avgMaxHp = Average (players, e => e.maxHp);
		int avgMaxMp = Average (players, e => e.maxMp);
		int avgAttack = Average (players, e => e.attack);
		int avgDefense = Average (players, e => e.defense);
		int avgMagic = Average (players, e => e.magic);
		int avgSpeed = Average (players, e => e.speed);

		// Slots run in the order maxHp, maxMp, attack, defense, magic, speed, matching the base
		// stat subtracted in each. An average of 30 hp against a base of 20 gives a bonus of 10,
		// and a base already above its target gives 0.
		strongEnemy.balanceBonus = new int[]{ 
			System.Math.Max(0, avgMaxHp - strongEnemy._maxHp), 
			System.Math.Max(0, avgMaxMp - strongEnemy._maxMp),
			System.Math.Max(0, 2*avgDefense - strongEnemy._attack),
			0,
			0,
			System.Math.Max(0, avgSpeed / 2 - strongEnemy._speed),
		};
		// Slot 3 is read from the previous array before that array is replaced, so it grows by 2
		// on every call rather than following the party.
		magicEnemy.balanceBonus = new int[]{ 
			System.Math.Max(0, avgMaxHp / 2 - magicEnemy._maxHp), 
			System.Math.Max(0, 2*avgMaxMp - magicEnemy._maxMp),
			0,
			magicEnemy.balanceBonus[3] + 2,
			System.Math.Max(0, 2*avgMagic - magicEnemy._magic),
			System.Math.Max(0, avgSpeed / 4 - magicEnemy._speed),
		};
		quickEnemy.balanceBonus = new int[]{ 
			System.Math.Max(0, avgMaxHp / 2 - quickEnemy._maxHp), 
			System.Math.Max(0, avgMaxMp - quickEnemy._maxMp),
			System.Math.Max(0, avgDefense - quickEnemy._attack),
			0,
			System.Math.Max(0, avgMagic - quickEnemy._magic),
			System.Math.Max(0, 2*avgSpeed - quickEnemy._speed),
		};

		bossEnemy.balanceBonus = new int[]{ 
			System.Math.Max(0, 2*avgMaxHp - bossEnemy._maxHp), 
			System.Math.Max(0, avgMaxMp - bossEnemy._maxMp),
			System.Math.Max(0, 2*avgDefense - bossEnemy._attack),
			System.Math.Max(0, 2*avgAttack - bossEnemy._defense),
			System.Math.Max(0, 2*avgMagic - bossEnemy._magic),
			System.Math.Max(0, 3*avgSpeed / 2 - bossEnemy._speed),
		};

		Debug.Log ("Rebalanced strong enemy with " + strongEnemy.balanceBonus.ToString ());
	}
}
