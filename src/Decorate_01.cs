/// <summary>
/// 路灯
/// </summary>
public class Decorate_01 : Decorate
{
    
}
