/*
 * Damage contract with two overloads: one takes the sender and an amount, the other also takes a
 * WeaponType.
 */
using static ItemSystem;

public interface IDamagable
{
    void GetDamage(MainLogic sender, float value);

    void GetDamage(MainLogic sender, float damage, WeaponType weaponType);
}
