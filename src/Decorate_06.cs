/// <summary>
/// 点刺篱笆
/// </summary>
public class Decorate_06 : Decorate
{
    
}
