/// <summary>
/// One row of the cup ranking (getRankingResp), as RankFormScript reads it and RankItem shows it.
/// </summary>
public class RankInfo
{
	public string userName;		//用户名（访问时使用）
	public string nickName;		//昵称
	public int cupNum;			//奖杯数
	public int level;			//等级
}
