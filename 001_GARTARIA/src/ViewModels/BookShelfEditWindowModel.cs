/*
 * Renames a shelf across every book on it. OK validates the new Name (at most 50 characters),
 * then, if it differs from EditBookShelfName, loads all books whose BookShelf equals that old
 * name, sets them to Name and saves them in one update. EditBookShelfName must hold the current
 * shelf name before OK runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows;
using GARTARIA.DatabaseModels;

namespace GARTARIA.ViewModels;

public partial class BookShelfEditWindowModel : ObservableValidator
{
    [ObservableProperty]
    [StringLength(50, ErrorMessage = "名称长度不能超过50个字符")]
    public string name;

    [ObservableProperty]
    public string editBookShelfName;

    [ObservableProperty]
    public string windowTitle;

    public BookShelfEditWindowModel()
    {
        WindowTitle = "编辑书架";
    }

    [RelayCommand]
    public async Task OK(Window owner)
    {
        // A cleared box gives null; making it empty means the books are renamed to an empty shelf
        // rather than null.
        if (Name == null)
        {
            Name = string.Empty;
        }

        ICollection<ValidationResult> validationResults = new List<ValidationResult>();
        // Passing true checks every validation attribute, here the 50-character limit; with 51
        // characters the first error message is shown.
        var validationSuccessful = Validator.TryValidateObject(this, new ValidationContext(this), validationResults, true);
        if (!validationSuccessful)
        {
            MessageWindowHelper.Show(owner, validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误", false);
            return;
        }


        // When the name is unchanged nothing is written and the window stays open.
        if (EditBookShelfName != Name)
        {

            using var db = SqlSugarClientHelper.NewSqlSugarClient();

            // The match is exact, so old name A1 picks up only books whose shelf is exactly A1.
            var bookItems = await db.Queryable<Books>().Where(d=>d.BookShelf== EditBookShelfName).ToListAsync();
            foreach (var bookItem in bookItems)
            {
                bookItem.BookShelf = Name ?? string.Empty;
            }
            await db.Updateable(bookItems).ExecuteCommandAsync();
     

            MessageWindowHelper.Show(owner, "编辑成功", false);
            // Setting DialogResult closes the window opened with ShowDialog and reports success to
            // its caller.
            owner.DialogResult = true;

        }
    }

}
