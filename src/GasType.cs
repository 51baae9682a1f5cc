/// <summary>
/// 气体类型
/// </summary>
public enum GasType
{
    None,
    O2,
    CO2,
}
