/*
 * Runs a builder hut that owns at most one Worker and the building that worker serves. The
 * target's ObjectId is saved in map JSON as TargetId and restored in AfterInitData; the text
 * "null" marks no target. Work assigns a target, moves the existing worker or spawns a new one,
 * then submits the hut's data. After loading, Checkout finds the unfinished building with the
 * saved id, links it back to this hut and resumes work through ContinueWork. StopWork and
 * GoBackToHouse only flag the worker to stop.
 */
using UnityEngine;
using System.Text;


using LitJson;





/// <summary>
/// 工人小屋 脚本
/// </summary>
public class WorkerHouse : Building
{
    private string workTargetObjectId = string.Empty;

    public Worker M_Worker { get; set; }

    public Building WorkTarget { get; set; }
    
    public bool IsWorking { get; set; }

    /// <summary>
    /// Stats come from the config entry named by MType alone, with no level suffix.
    /// </summary>
    public override string InitData()
    {
        string data = Config.GetString(this.MType.ToString());

        JsonData workerHouseData = JsonMapper.ToObject<JsonData>(data);

        this.Life = (int)workerHouseData["cHealth"];
        this.M_CoinType = (CoinType)(byte)System.Enum.Parse(typeof(CoinType), (string)workerHouseData["cCurrencies"]);
        this.Description = Map.CurLanguage == Language.English ? (string)workerHouseData["cDescribe"] : (string)workerHouseData["cChinese"];
        this.Name = Map.CurLanguage == Language.English ? (string)workerHouseData["cName"] : (string)workerHouseData["cChineseName"];

        this.MaxLife = this.Life;
        // UpgradeTime is not read from config here, so the finished flag depends on its existing
        // value.
        this.LeftUpgradeTime = this.UpgradeTime;
        this.IsConstructionFinish = LeftUpgradeTime == 0 ? true : false;

        return data;
    }

    public override void ChangeLanguageText()
    {
        string data = Config.GetString(this.MType.ToString());
        JsonData workerHouseData = JsonMapper.ToObject<JsonData>(data);
        this.Description = Map.CurLanguage == Language.English ? (string)workerHouseData["cDescribe"] : (string)workerHouseData["cChinese"];
        this.Name = Map.CurLanguage == Language.English ? (string)workerHouseData["cName"] : (string)workerHouseData["cChineseName"];
    }

    public override void AfterInitData(string data)
    {
        JsonData mapInfo = JsonMapper.ToObject<JsonData>(data);
        workTargetObjectId = (string)mapInfo["TargetId"];
    }

    protected override StringBuilder SetMapInfoData()
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();

        

        writer.WritePropertyName("Raw"); writer.Write(this.Raw.ToString());
        writer.WritePropertyName("Column"); writer.Write(this.Column.ToString());
        writer.WritePropertyName("Level"); writer.Write(this.Level.ToString());
        writer.WritePropertyName("IsFinish"); writer.Write(this.IsConstructionFinish);
        writer.WritePropertyName("IsUpgrade"); writer.Write(this.IsUpgrade);
        writer.WritePropertyName("TargetId"); writer.Write(workTargetObjectId);

        writer.WriteObjectEnd();

        return sb;
    }

    /// <summary>
    /// Records the target's id so it is saved, then redirects the current worker or spawns one two
    /// columns right of the hut, e.g. a hut at (5, 8) spawns it at (5, 10).
    /// </summary>
    public void Work(Building target)
    {
        WorkTarget = target;
        workTargetObjectId = WorkTarget.ObjectId;
        IsWorking = true;

        GameObject workObject;
        int index = WJ_Math.CalculateIndex(Raw, (byte)(Column + 2), Map.Columns);

        if (M_Worker != null)
        {
            M_Worker.ContinueWork(this, target);
        }
        else
        {
            workObject = ObjectPools.self.GetNeedObject("Worker");
            workObject.name = "Worker_" + mTransform.name;
            workObject.transform.position = Map.MapsInfos[index].Position;

            // The component is found by its type name and cast to Worker.
            M_Worker = workObject.GetComponent(System.Type.GetType("Worker")) as Worker;
            M_Worker.SetBeginPos(Map.MapsInfos[index].Raw, Map.MapsInfos[index].Column);
            M_Worker.Work(this, target);
        }

        // The new target is submitted to the server before the menu totals are refreshed.
        SubmitData("updateWorkerHouseDataReq", "WorkerHouse.Work()");

        if (MainMenu.self != null)
        {
            MainMenu.self.RefreshMoney();
        }
    }

    /// <summary>
    /// Used when restoring from saved data: the id is already set, and a new worker always spawns
    /// at the target's built position instead of beside the hut.
    /// </summary>
    private void ContinueWork(Building target)
    {
        WorkTarget = target;
        IsWorking = true;

        GameObject workObject;

        byte raw = 0, column = 0;
        target.GetWorkerBuiltPosition(ref raw, ref column);

        int index = WJ_Math.CalculateIndex(raw, column, Map.Columns);

        workObject = ObjectPools.self.GetNeedObject("Worker");
        workObject.name = "Worker_" + mTransform.name;
        workObject.transform.position = Map.MapsInfos[index].Position;

        M_Worker = workObject.GetComponent(System.Type.GetType("Worker")) as Worker;
        M_Worker.SetBeginPos(Map.MapsInfos[index].Raw, Map.MapsInfos[index].Column);
        M_Worker.Work(this, target);

        if (MainMenu.self != null)
        {
            MainMenu.self.RefreshMoney();
        }
    }

    /// <summary>
    /// IsWorking is cleared even when there is no worker; in that case the target and saved id are
    /// kept.
    /// </summary>
    public void StopWork()
    {
        IsWorking = false;
        if(M_Worker == null)
        {
            Debug.Log("Line 157 ---< " + this.gameObject.name + " >--- | Error : M_Worker == null !");
            return;
        }
        M_Worker.IsStopWork = true;
        WorkTarget = null;
        workTargetObjectId = "null";

        SubmitData("updateWorkerHouseDataReq", "WorkerHouse.StopWork()");

        if (MainMenu.self != null)
        {
            MainMenu.self.RefreshMoney();
        }
    }

    /// <summary>
    /// Only flags the worker; the target and saved id stay as they are.
    /// </summary>
    public void GoBackToHouse()
    {
        if (M_Worker != null)
        {
            M_Worker.IsStopWork = true;
        }
    }

    /// <summary>
    /// Only an unfinished building can match, and the first match wins; without a match the hut
    /// stays idle.
    /// </summary>
    public void Checkout()
    {
        if (workTargetObjectId != "null")
        {
            for (int i = 0; i != Map.BuildingList.Count; i++)
            {
                if (workTargetObjectId == Map.BuildingList[i].ObjectId && !Map.BuildingList[i].IsConstructionFinish)
                {
                    Map.BuildingList[i].M_WorkerHouse = this;
                    ContinueWork(Map.BuildingList[i]);
                    break;
                }
            }
        }
    }
}
