/*
 * Licensing-server row that records a software version string and when the row was created.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 软件更新（授权服务器）
    /// </summary>
    public class ProcessUpdates
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public string SoftwareVersion { get; set; } = null!;

        public DateTime CTime { get; set; }
    }
}
