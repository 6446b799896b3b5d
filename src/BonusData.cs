/// <summary>
/// Plain data holder for a bonus reward; endTime is kept as a string, and nothing here parses it.
/// </summary>
public class BonusData
{
    public int type;
    public int coin;
    public int requiredScore;
    public string endTime;
}
