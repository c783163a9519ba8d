/// <summary>
/// 雷电
/// </summary>
public class Decorate_03 : Decorate
{
    
}
