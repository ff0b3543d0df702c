/*
 * Staff login row keyed by Guid. AccountAddWindowModel writes Password as an MD5CryptoHelper hash
 * and Role as 0 or 1, and ties each row to one store.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 门店账户
    /// </summary>
    public class Accounts
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public string Account { get; set; } = null!;

        public string Password { get; set; } = null!;

        public int Role { get; set; }

        public Guid StoreId { get; set; }

        public string? Note { get; set; }
    }
}
