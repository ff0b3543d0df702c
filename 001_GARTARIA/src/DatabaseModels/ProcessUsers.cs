/*
 * Licensing-server user row holding a connection string, an expiry, a contact and a version. Index
 * is an identity column that the database fills on insert.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 授权用户（授权服务器）
    /// </summary>
    public class ProcessUsers
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public string ConnectionString { get; set; } = null!;

        public DateTime Expire { get; set; }

        public string Contact { get; set; } = null!;

        public int Version { get; set; }

        [SugarColumn(IsIdentity = true)]
        public int Index { get; set; }
    }
}
