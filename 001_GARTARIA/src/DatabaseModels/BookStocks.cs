/*
 * One stock record for a book, keyed by Guid: the recording account, an optional member (UserId
 * may be null), a count, a creation time and a note.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 图书库存记录
    /// </summary>
    public class BookStocks
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public Guid BookId { get; set; }

        public Guid AccountId { get; set; }

        public Guid? UserId { get; set; }

        public int Count { get; set; }

        public DateTime CTime { get; set; }

        public string? Note { get; set; }
    }
}
