/*
 * Holds per-player state as one bool and nine int fields, all public.
 */
namespace Nightmare;

public class PlayerModule(Player player) {
	public bool canShoot;
	public int direction, hand, shootCoolTime, slashCoolTime, slashAttackTime, throwCoolTime, maulFoodTime, reduceFoodTime, hasClimbTime;
}
