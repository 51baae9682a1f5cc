/// <summary>
/// 可受伤害的对象
/// </summary>
public interface IDamageable
{
    void TakeDamage(float damage);
}
