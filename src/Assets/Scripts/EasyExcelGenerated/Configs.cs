namespace EasyExcelGenerated
{
    /// <summary>
    /// 红包档位：id 为档位，金额在 min..max 之间
    /// </summary>
    public class HongBaoConfig
    {
        public int id;
        public float min;
        public float max;
    }

    /// <summary>
    /// 转盘：id 为第几次抽奖，IsCountDown 为 1 时需等待 CountDown 秒
    /// </summary>
    public class TurntableConfig
    {
        public int id;
        public int IsCountDown;
        public int CountDown;
    }

    public class LevelsConfig
    {
        public int id;
    }
}
