/*
 * Balance ledger row: member, store, account, amount, the balance after the change, type and time.
 * Index is an identity column, and the recharge window reads it back to build OrderNumber.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 会员余额记录
    /// </summary>
    public class UserTrades
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public Guid StoreId { get; set; }

        public Guid AccountId { get; set; }

        public decimal Amount { get; set; }

        public decimal Balance { get; set; }

        public string Type { get; set; } = null!;

        public string? Note { get; set; }

        public DateTime CTime { get; set; }

        public string? OrderNumber { get; set; }

        [SugarColumn(IsIdentity = true)]
        public int Index { get; set; }
    }
}
