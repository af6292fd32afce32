namespace Nightmare;

public class PlayerModule(Player player) {
	public bool canShoot;
	public int direaction = 1, num, shootCoolTime, slashCoolTime, slashAttackTime, throwCoolTime, maulFoodTime, reduceFoodTime, hasClimbTime;
}
