/// <summary>
/// 骷髅
/// </summary>
public class Decorate_02 : Decorate
{
    
}
