/// <summary>
///雌雄双子像
/// </summary>
public class Decorate_04 : Decorate
{
    
}
