/*
 * Static game arithmetic: grid index conversion, short duration text, alphanumeric name checks,
 * gem prices and mapping type names to SearchTableType values. The two gem conversions work the
 * same way. They find the table interval that holds the input, give the first or last gem value
 * for inputs outside the table, and otherwise interpolate in a straight line between neighbouring
 * breakpoints. FormatTime writes its day/hour/minute/second split into shared static fields. It
 * takes unit words from ChineseNotes.self when that is set, and d/h/m/s otherwise.
 */
using UnityEngine;

public class WJ_Math : MonoBehaviour 
{
    #region 数值配置
    
    /// <summary>
    /// Resource breakpoints, paired by index with gemsArray. Both must stay ascending and the same
    /// length; for example, 1000 resources maps to 5 gems.
    /// </summary>
    static int[] resourceArray = new int[]
    {
        100 , 1000 , 10000 , 100000 , 1000000 , 10000000
    };
    static int[] gemsArray = new int[]
    {
        1 , 5 , 25 , 125 , 600 , 3000
    };
    #endregion

    private const int MIN = 60;
    private const int HOUR = 3600;
    private const int DAY = 86400;
    private const int GEMSFACTOR = 250;
    
    /// <summary>
    /// Time breakpoints in seconds, from one minute to one week, paired by index with
    /// gemsArray_time.
    /// </summary>
    static int[] timeArray = new int[]
    {
        MIN , HOUR , DAY , (7 * DAY)
    };
    static int[] gemsArray_time = new int[]
    {
        1 , 20 , 260 , 1000
    };
    /// <summary>
    /// Scratch fields that FormatTime overwrites on every call.
    /// </summary>
    static int second = 0;
    static int min = 0;
    static int hour = 0;
    static int day = 0;

    static int tempTime = 0;
    static string formatTime = null;

    /// <summary>
    /// Row-major index: row 2, column 3 in a 10-column grid gives 2 * 10 + 3 = 23.
    /// </summary>
    public static short CalculateIndex (int raw , int column , int columns)
    {
        return (short) (raw * columns + column);
    }

    /// <summary>
    /// 索引值转换以左下为起点的坐标值
    /// <para>raw 行 , raws 行总数 , </para>
    /// </summary>
    public static int CalculateTextureIndex (int raw , int column ,
        int raws , int columns)
    {
        // Flips the row order so counting starts at the bottom. With 4 rows and 5 columns, row 0,
        // column 2 gives (4 - 0 - 1) * 5 + 2 = 17.
        return (raws - raw - 1) * columns + column;
    }

    public static string FormatTime (int time)
    {
        // Keeps the original total, because time is cut down in place below.
        tempTime = time;

        // For example, 90061 seconds splits into 1 day, 1 hour, 1 minute and 1 second.
        day = time / DAY;
        time %= DAY;
        hour = time / HOUR;
        time %= HOUR;
        min = time / MIN;
        second = time % MIN;

        if (ChineseNotes.self == null)
        {
            // Shows the largest unit present plus the next one only, leaving the second out when
            // it is zero. So 90061 becomes "1d 1h ", 86400 becomes "1d ", and minutes are dropped
            // at day level.
            if (tempTime >= DAY)     //大于等于一天
            {
                formatTime = ((hour == 0) ? day + "d " : (day + "d " + hour + "h "));
            }
            else if (tempTime >= HOUR)   //大于等于1小时
            {
                formatTime = ((min == 0) ? hour + "h " : (hour + "h " + min + "m "));
            }
            else if (tempTime >= MIN)    //大于等于1分钟
            {
                formatTime = ((second == 0) ? min + "m " : (min + "m " + second + "s "));
            }
            else    //不足1分钟
            {
                formatTime = second + "s ";
            }
            return formatTime;
        }
        else
        {
            // Same choice of units, but the suffixes come from ChineseNotes.self and no spaces are
            // added.
            if (tempTime >= DAY)     //大于等于一天
            {
                formatTime = ((hour == 0) ? (day + ChineseNotes.self.Day) : (day + ChineseNotes.self.Day + hour 
                
                + ChineseNotes.self.Hour));
            }
            else if (tempTime >= HOUR)   //大于等于1小时
            {
                formatTime = ((min == 0) ? (hour + ChineseNotes.self.Hour) : (hour + ChineseNotes.self.Hour + min 
                
                + ChineseNotes.self.Minute));
            }
            else if (tempTime >= MIN)    //大于等于1分钟
            {
                formatTime = ((second == 0) ? (min + ChineseNotes.self.Minute) : (min + ChineseNotes.self.Minute + second 
                
                + ChineseNotes.self.Second));
            }
            else    //不足1分钟
            {
                formatTime = second + ChineseNotes.self.Second;
            }
            return formatTime;
        }
    }
    
    /// <summary>
    /// 返回 true -> 符合要求 ; false -> 不符合要求
    /// <para>要求 : 只能为数字或字母 ; 长度为[4 , 12]</para>
    /// </summary>
    public static bool Checkout_String_MeetTheRequirements (string strArray)
    {
        if (strArray.Length < 4 || strArray.Length > 12)    return false;
        for (int index = 0 ; index != strArray.Length ; index ++)
        {
            // Allows only ASCII digits 48-57, uppercase 65-90 and lowercase 97-122. For example,
            // "ab_12" fails at '_' (95).
            if (strArray[index] < 48 || (strArray[index] > 57 && strArray[index] < 65 ) ||
                (strArray[index] > 90 && strArray[index] < 97) || strArray[index] > 122)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 计算时间转换的钻石数量
    /// </summary>
    public static int CalculateTimeConvertGemsCount (int time)
    {
        // Stays -1 when time is at or below the first breakpoint or at or above the last; both
        // cases return before interval is used.
        int interval = -1;
        for (int index = 0 ; index < timeArray.Length - 1 ; index ++)
        {
            if (time >= timeArray[index] && time < timeArray[index + 1])
            {
                interval = index;
                break;
            }
        }
        if (time <= timeArray[0])
        {
            return gemsArray_time[0];
        }
        if (time >= timeArray[timeArray.Length - 1])
        {
            return gemsArray_time[gemsArray_time.Length - 1];
        }
        // For example, time 1800 falls in [60, 3600): (20 - 1) * (1800 - 60) / 3540 + 1 is about
        // 10.34, which rounds to 10 gems.
        int gemsCount = Mathf.RoundToInt((gemsArray_time[interval + 1] - gemsArray_time[interval]) * (time - timeArray[interval]) * 1f / (timeArray[interval + 1] - timeArray[interval]) + gemsArray_time[interval]);
        
        return gemsCount;
    }

    /// <summary>
    /// 计算资源转换成钻石数量
    /// </summary>
    public static int CalculateResourceConvertGemsCount (int resourceCount)
    {

        // Same interval search as the time conversion, with the same -1 guard handled by the two
        // returns below.
        int interval = -1;
        for (int index = 0 ; index < resourceArray.Length - 1 ; index ++)
        {
            if (resourceCount >= resourceArray[index] && resourceCount < resourceArray[index + 1])
            {
                interval = index;
                break;
            }
        }
        if (resourceCount <= resourceArray[0])
        {
            return gemsArray[0];
        }
        if (resourceCount >= resourceArray[resourceArray.Length - 1])
        {
            return gemsArray[gemsArray.Length - 1];
        }
        // The long casts stop the product from overflowing int: (3000 - 600) * (9,999,999 -
        // 1,000,000) is about 21.6 billion. For 5500 resources, (25 - 5) * 4500 / 9000 + 5 = 15
        // gems.
        int gemsCount = Mathf.RoundToInt((float)((long)(gemsArray[interval + 1] - gemsArray[interval]) * (long)(resourceCount - resourceArray[interval]) * 
            1d / (resourceArray[interval + 1] - resourceArray[interval]) + gemsArray[interval]));

        return gemsCount;

        ///公式 : 结果 = ( 最大加速钻石 - 最小加速钻石 ) * ( 资源数量 - 最小资源基数 ) / ( 最大资源基数 - 最小资源基数 ) + 最小加速钻石

    }

    /// <summary>
    /// 工人小屋购买钻石数量
    /// </summary>
    public static int CalculateWorkerHouseGemsCount(int totalCount)
    {
        // Limits the count to 0..4, so the price tops out at 4 * 250 = 1000 gems; for example, 3
        // gives 750.
        totalCount = Mathf.Clamp(totalCount, 0, 4);

        return totalCount * GEMSFACTOR;
    }

    //根据类型名称返回对应的表类型
    public static SearchTableType CalculateServerNeedEnum (string mType)
    {
        //Decorate
        if (mType.Contains("Decorate"))
        {
            return SearchTableType.Decorate;
        }
        //Obstacle
        else if (mType.Contains("Hinder"))
        {
            return SearchTableType.Obstacle;
        }
        //Resource
        else if (mType.Contains("Resource"))
        {
            return SearchTableType.Resource;
        }
        //Army
        else if (mType.Contains("Army") || mType.Contains("WorkerHouse"))
        {
            return SearchTableType.Army;
        }
        //Defense
        else if (mType.Contains("Defense"))
        {
            return SearchTableType.Defense;
        }
        //Town
        else if (mType.Contains("Town"))
        {
            return SearchTableType.Town;
        }
        // Reached when no keyword matches. The checks run in order with case-sensitive Contains,
        // so "DecorateTown" maps to Decorate, and "WorkerHouse" maps to Army.
        return SearchTableType.None;
    }
}
