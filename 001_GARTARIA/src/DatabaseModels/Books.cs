/*
 * Book row owned by one store and keyed by Guid. BookListWindowModel filters these rows by StoreId
 * and by a fragment of Name or ISBN, sorts them by Name and copies every column into
 * BookInfoModel.
 */
using SqlSugar;

namespace GARTARIA.DatabaseModels
{
    /// <summary>
    /// 图书
    /// </summary>
    public class Books
    {
        [SugarColumn(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public Guid StoreId { get; set; }

        public string ISBN { get; set; } = null!;

        public string Name { get; set; } = null!;

        public string? Author { get; set; }

        public string? Press { get; set; }

        public string? Pages { get; set; }

        public string? Year { get; set; }

        public string? Pic { get; set; }

        public string? Url { get; set; }

        public string BookShelf { get; set; } = null!;

        public int Count { get; set; }

        public DateTime CTime { get; set; }
    }
}
