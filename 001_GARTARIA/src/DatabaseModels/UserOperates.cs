/*
 * Audit row for one member operation: the member, store and staff account, an amount and count, a
 * description, an operation name and its time. The recharge window writes one row for each
 * recharge.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 会员操作记录
    /// </summary>
    public class UserOperates
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public Guid StoreId { get; set; }

        public Guid AccountId { get; set; }

        public decimal Amount { get; set; }

        public int Count { get; set; }

        public string Desc { get; set; } = null!;

        public string Operate { get; set; } = null!;

        public DateTime OTime { get; set; }
    }
}
