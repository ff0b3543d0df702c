/*
 * Lending row: member, book, staff account and count, lend time LTime and ERTime. RTime and Amount
 * are nullable, so a row can exist without them, while EAmount is not nullable.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 会员借阅记录
    /// </summary>
    public class UserRents
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public Guid BookId { get; set; }

        public Guid AccountId { get; set; }

        public int Count { get; set; }

        public DateTime LTime { get; set; }

        public DateTime ERTime { get; set; }

        public DateTime? RTime { get; set; }

        public decimal? Amount { get; set; }

        public decimal EAmount { get; set; }

        public string? Note { get; set; }
    }
}
