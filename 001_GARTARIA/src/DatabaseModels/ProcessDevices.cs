/*
 * Licensing-server device row that links a device identifier to a ProcessUsers row, with an
 * integer software source and a version string.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 授权设备（授权服务器）
    /// </summary>
    public class ProcessDevices
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public string DeviceId { get; set; } = null!;

        public Guid ProcessUserId { get; set; }

        public int SoftwareSource { get; set; }

        public string SoftwareVersion { get; set; } = null!;
    }
}
