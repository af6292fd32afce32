namespace Nightmare;

public class PlayerModule(Player player) {
	public bool canShoot;
	public int direaction, num, shootCoolTime, slashCoolTime, slashAttackTime, throwCoolTime, maulFoodTime, reduceFoodTime, hasClimbTime;
}
