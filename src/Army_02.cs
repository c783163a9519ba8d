/// <summary>
/// 兵营 2
/// </summary>
public class Army_02 : ArmyBuilding
{
    
}
