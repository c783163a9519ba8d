/*
 * Pairs a building to buy with the tutorial dialog shown for it.
 */
using System;

[Serializable]
public class TutorialBuildingData
{
    public AllBuildingName  name;
    public TutorialDialogId dialogId;
}
