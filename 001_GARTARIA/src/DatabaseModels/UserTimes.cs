/*
 * Member visit row with entry time ITime and a nullable leave time OTime. Rows whose OTime is null
 * are the members the in-store list treats as present.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 会员进场记录
    /// </summary>
    public class UserTimes
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public Guid StoreId { get; set; }

        public Guid AccountId { get; set; }

        public DateTime ITime { get; set; }

        public DateTime? OTime { get; set; }

        public decimal Amount { get; set; }

        public decimal EAmount { get; set; }

        public string? Note { get; set; }
    }
}
