/// <summary>
/// 交互点类型
/// </summary>
public enum InteractType
{
    EnterSea,
    Shibei,
}
