/*
 * Member row owned by one store: IC, name, optional phone, sex, picture and note, creation and
 * expiry times, and a decimal balance that a recharge increases.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 会员
    /// </summary>
    public class Users
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public Guid StoreId { get; set; }

        public string IC { get; set; } = null!;

        public string Name { get; set; } = null!;

        public string? Phone { get; set; }

        public string? Sex { get; set; }

        public string? Pic { get; set; }

        public string? Note { get; set; }

        public DateTime CTime { get; set; }

        public DateTime Expire { get; set; }

        public decimal Balance { get; set; }
    }
}
