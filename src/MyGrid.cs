using UnityEngine;

/// <summary>
/// NGUI's grid under the name the hero and equipment lists use: Reposition lays the children out in
/// cells, as UIGrid does.
/// </summary>
public class MyGrid : UIGrid
{
}
