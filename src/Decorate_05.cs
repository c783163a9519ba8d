/// <summary>
/// 尖碎篱笆
/// </summary>
public class Decorate_05 : Decorate
{
    
}
