/*
 * Backs a window that either adds a book to the current session's store or edits one that already
 * exists. On load it gathers the store's shelf names for selection, and an ISBN lookup can
 * pre-fill the title, author, publisher, pages, year, picture and link. OK checks the
 * data-annotation rules on the fields and refuses an ISBN that another book already holds. It then
 * writes the book and, when the stock count changes, a stock-movement row in one transaction, and
 * on success closes the dialog with a true result. EditBookId selects the mode, and a caller must
 * set it and EditBookCount before OK runs for an edit to happen.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using lhstudios.doubanisbn;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARTARIA.ViewModels;

public partial class BookAddWindowModel : ObservableValidator
{
    /// <summary>
    /// Required rejects an empty value, which the regex alone would accept, and the length and
    /// regex rules together allow only 10 to 13 digits.
    /// </summary>
    [ObservableProperty]
    [Required(ErrorMessage = "ISBN必填")]
    [StringLength(13, MinimumLength = 10, ErrorMessage = "ISBN长度:10-13个字符")]
    [RegularExpression("^[0-9]*$", ErrorMessage = "ISBN只能输入数字")]
    private string iSBN;

    [ObservableProperty]
    [Required(ErrorMessage = "书名必填")]
    [StringLength(500, ErrorMessage = "书名长度不能超过500个字符")]
    private string name;

    [ObservableProperty]
    private string pic;

    [ObservableProperty]
    private string url;

    [ObservableProperty]
    [StringLength(500, ErrorMessage = "作者长度不能超过500个字符")]
    private string author;

    [ObservableProperty]
    [StringLength(500, ErrorMessage = "出版社长度不能超过500个字符")]
    private string press;

    [ObservableProperty]
    [StringLength(50, ErrorMessage = "页数长度不能超过50个字符")]
    private string pages;

    [ObservableProperty]
    [StringLength(50, ErrorMessage = "出版日期长度不能超过50个字符")]
    private string year;

    [ObservableProperty]
    [StringLength(50, ErrorMessage = "书架长度不能超过50个字符")]
    private string bookShelf;

    /// <summary>
    /// Null means add mode, while a value names the row that OK updates.
    /// </summary>
    [ObservableProperty]
    private Guid? editBookId;

    /// <summary>
    /// Holds the stock count the book had before editing, and OK subtracts it from Count to get the
    /// logged stock change.
    /// </summary>
    [ObservableProperty]
    private int editBookCount;

    [ObservableProperty]
    private Guid storeId;

    [ObservableProperty]
    private bool iSBNIsReadOnly;

    [ObservableProperty]
    private int count;

    [ObservableProperty]
    private DateTime cTime;

    [ObservableProperty]
    private Visibility searchTipVisibility;

    [ObservableProperty]
    private System.Collections.ObjectModel.ObservableCollection<BookShelfModel> bookShelfCollection;

    [ObservableProperty]
    private string windowTitle;

    /// <summary>
    /// StoreId uses the null-forgiving Value, so a session without a store throws here. CTime takes
    /// the construction time and is written unchanged on both add and update unless a caller
    /// overwrites it.
    /// </summary>
    public BookAddWindowModel()
    {
        WindowTitle = "添加图书";
        ISBNIsReadOnly = false;
        StoreId = App.Session.StoreId!.Value;
        SearchTipVisibility = Visibility.Collapsed;
        CTime = DateTime.Now;
    }

    [RelayCommand]
    public async Task WindowLoaded()
    {
        // Distinct runs before the projection to shelf names, and books saved by this form store
        // an empty string when no shelf is chosen, so an empty entry can appear in the list.
        using var db = SqlSugarClientHelper.NewSqlSugarClient();
        var list = await db.Queryable<DatabaseModels.Books>()
                           .Where(d => d.StoreId == App.Session.StoreId)
                           .Distinct()
                           .Select(d => new BookShelfModel
                           {
                               Name = d.BookShelf
                           })
                           .OrderBy(d => d.Name)
                           .ToListAsync();
        BookShelfCollection = new System.Collections.ObjectModel.ObservableCollection<BookShelfModel>(list);
    }

    [RelayCommand]
    public async Task ISBNSearch(TextBox textBox)
    {
        // Moving focus away lets a binding that updates on lost focus push the typed text into
        // ISBN before it is checked.
        _ = textBox?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        if (string.IsNullOrWhiteSpace(ISBN))
        {
            return;
        }
        SearchTipVisibility = Visibility.Visible;

        try
        {
            // A null result leaves every field untouched. A non-null result overwrites all seven
            // fields, including any the user has already typed.
            var result = await DoubanBook.SearchByIsbnAsync(ISBN);
            SearchTipVisibility = Visibility.Collapsed;
            if (result != null)
            {
                Name = result.name;
                Author = result.author;
                Pic = result.pic;
                Url = result.url;
                Press = result.press;
                Pages = result.pages;
                Year = result.year;
            }
        }
        catch (Exception ex)
        {
            // A failed lookup only reports the message and hides the tip, so the fields keep what
            // they held.
            _ = MessageWindowHelper.Show(textBox.TryFindParent<Window>(), ex.Message);
            SearchTipVisibility = Visibility.Collapsed;
        }

    }

    [RelayCommand]
    public async Task OK(Window owner)
    {
        ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
        var context = new ValidationContext(this);
        // Passing true validates every attribute, such as lengths and the digit pattern, not just
        // Required, but only the first error is shown.
        var validationResult = Validator.TryValidateObject(this, context, validationResults, true);
        if (!validationResult)
        {
            _ = MessageWindowHelper.Show(owner, validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误");
            return;
        }
        if (EditBookId.HasValue)
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // Excluding the edited book's own Id lets a book keep its current ISBN.
            var book = await db.Queryable<DatabaseModels.Books>().FirstAsync(d => d.ISBN == ISBN && d.Id != EditBookId);
            if (book != null)
            {
                _ = MessageWindowHelper.Show(owner, "ISBN已存在");
                return;
            }
            else
            {
                try
                {
                    // The update and the stock row are committed together or rolled back together.
                    db.BeginTran();
                    // The whole entity is written, so every column takes the form's values, and a
                    // null shelf is stored as an empty string.
                    await db.Updateable(
                        new DatabaseModels.Books
                        {
                            Id = EditBookId.Value,
                            StoreId = StoreId,
                            Author = Author,
                            BookShelf = BookShelf ?? string.Empty,
                            Name = Name,
                            ISBN = ISBN,
                            Pages = Pages,
                            Pic = Pic,
                            Press = Press,
                            Count = Count,
                            Url = Url,
                            Year = Year,
                            CTime = CTime
                        })
                        .ExecuteCommandAsync();
                    if (Count != EditBookCount)
                    {
                        // For example, EditBookCount 5 and Count 3 give a row of -2 noted 5 → 3.
                        await db.Insertable(
                            new DatabaseModels.BookStocks
                            {
                                Id = Guid.NewGuid(),
                                AccountId = App.Session.AccountId,
                                BookId = editBookId!.Value,
                                Count = Count - EditBookCount,
                                CTime = DateTime.Now,
                                Note = $"编辑图书（{EditBookCount} → {Count}）",
                            })
                            .ExecuteCommandAsync();
                    }
                    db.CommitTran();

                }
                catch (Exception ex)
                {
                    // Returning before DialogResult is set keeps the window open, so the user can
                    // retry.
                    db.RollbackTran();
                    NLog.LogManager.GetCurrentClassLogger().Error(ex);
                    _ = MessageWindowHelper.Show(owner, "操作失败，请稍后再试！");
                    return;
                }
                _ = MessageWindowHelper.Show(owner, "编辑成功");
                // Setting DialogResult closes a window shown with ShowDialog and returns true to
                // its caller.
                owner.DialogResult = true;
            }

        }
        else
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            // With no Id to exclude, any existing book with this ISBN blocks the add.
            var book = await db.Queryable<DatabaseModels.Books>().FirstAsync(d => d.ISBN == ISBN);
            if (book != null)
            {
                _ = MessageWindowHelper.Show(owner, "ISBN已存在");
                return;
            }
            else
            {
                try
                {
                    db.BeginTran();
                    // The Id is generated here so the stock row can reference the book inside the
                    // same transaction.
                    var newBook = new DatabaseModels.Books
                    {
                        Id = Guid.NewGuid(),
                        Author = Author,
                        BookShelf = BookShelf ?? string.Empty,
                        Name = Name,
                        ISBN = ISBN,
                        Pages = Pages,
                        Pic = Pic,
                        Press = Press,
                        Count = Count,
                        Url = Url,
                        Year = Year,
                        StoreId = StoreId,
                        CTime = CTime
                    };
                    _ = await db.Insertable(newBook)

                        .ExecuteCommandAsync();
                    // Only a positive starting count is logged, so Count 4 gives a +4 row noted 0
                    // → 4, while a zero or negative count writes no stock row.
                    if (Count > 0)
                    {
                        await db.Insertable(
                            new DatabaseModels.BookStocks
                            {
                                Id = Guid.NewGuid(),
                                AccountId = App.Session.AccountId,
                                BookId = newBook.Id,
                                Count = newBook.Count,
                                CTime = DateTime.Now,
                                Note = $"添加图书（0 → {newBook.Count}）",
                            }).ExecuteCommandAsync();
                    }
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    db.RollbackTran();
                    NLog.LogManager.GetCurrentClassLogger().Error(ex);
                    _ = MessageWindowHelper.Show(owner, "操作失败，请稍后再试！");
                    return;
                }
                _ = MessageWindowHelper.Show(owner, "添加成功");
                // Both branches end the same way, so a caller sees a true dialog result only after
                // a committed write.
                owner.DialogResult = true;
            }
        }
    }
}
