/*
 * Holds an AI's grid size and the map cell list read from Map when it is constructed.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class AI {

    public byte Raws { get; set; }
    public byte Columns { get; set; }
    protected List<MapCellInfo> mapsInfos;
    protected Human mHuman;
    protected ArmyMan mArmyMan;

    public AI(byte tempRaws, byte tempColumns) //make an AI map
    {
        Raws = tempRaws;
        Columns = tempColumns;
        // This is read once here, so a later replacement of Map.MapsInfos is not picked up.
        mapsInfos = Map.MapsInfos;
    }
}
