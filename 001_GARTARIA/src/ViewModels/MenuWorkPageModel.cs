/*
 * Looks up a card holder by a numeric IC card number and lists that user's operation records for
 * the current store, one page at a time. ICSearch validates the search key, then QueryUserAsync
 * loads the user, resets paging to page 1 and calls QueryDataAsync. While the page is loaded, a
 * message carrying this model's own ListPage instance runs QueryDataAsync again, so paging changes
 * re-query. When the user query returns null, placeholder text replaces the user and the list is
 * cleared.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GARTARIA;
using GARTARIA.DatabaseModels;
using GARTARIA.ValueChangedMessages;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace GARTARIA.ViewModels
{
    public partial class MenuWorkPageModel : ObservableValidator
    {
        /// <summary>
        /// Allows at most 20 characters, digits only; an empty key passes both rules, because the
        /// pattern uses `*`, and is still queried.
        /// </summary>
        [StringLength(20, ErrorMessage = "IC卡号不能超过20位字符")]
        [RegularExpression(@"^[0-9]*$", ErrorMessage = "IC卡号只能输入数字")]
        [ObservableProperty]
        public string searchKey;
        [ObservableProperty]
        public UserInfoModel user;

        [ObservableProperty]
        public ObservableCollection<UserOperateInfoModel> pageDatas;
        [ObservableProperty]
        public ListPageControlModel listPage;


        public MenuWorkPageModel()
        {
            User = new UserInfoModel()
            {
                Name = "姓名",
                IC = "IC",
                Phone = "手机号"
            };

            // The message handler compares against this exact instance, so ListPage must not be
            // swapped for another object while the page is loaded.
            this.listPage = new ListPageControlModel();
        }

        [RelayCommand]
        public async Task ICSearch(TextBox textBox)
        {
            // Moving focus off the box lets a binding that updates on lost focus push the typed
            // text into SearchKey before validation reads it.
            textBox?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Passing true checks every attribute, including StringLength and RegularExpression;
            // only the first error message is shown.
            var isValid = Validator.TryValidateObject(this, new ValidationContext(this), validationResults, true);
            if ( !isValid )
            {
                MessageWindowHelper.Show(App.Current.MainWindow, validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误", false);
                return;
            }


            await QueryUserAsync();

        }

        [RelayCommand]
        public void WindowLoaded()
        {
            // Reference equality filters out messages raised by list controls belonging to other
            // view models.
            WeakReferenceMessenger.Default.Register<ListPageControlModelChangedMessage>(this, async (r, message) =>
            {
                if (message.Value == this.listPage)
                {
                    await QueryDataAsync();
                }
            });
        }

        [RelayCommand]
        public void TextBoxPreviewKeyDown(TextBox textBox)
        {
        }

        [RelayCommand]
        public void WindowUnloaded()
        {
            // Pairs with the Register call above; registering the same recipient twice for one
            // message type throws, so a reload needs this step first.
            WeakReferenceMessenger.Default.Unregister<ListPageControlModelChangedMessage>(this);
        }

        public async Task QueryUserAsync()
        {
            using(var db = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // FirstAsync yields null when no user has this IC, which the check below handles.
                User = await db.Queryable<Users>().Where(d => d.IC == this.SearchKey).Select(d => new UserInfoModel()
                {
                    IC = d.IC,
                    Balance = d.Balance,
                    CTime = d.CTime,
                    Expire = d.Expire,
                    Id = d.Id,
                    Name = d.Name,
                    Note = d.Note,
                    Phone = d.Phone,
                    Pic = d.Pic,
                    Sex = d.Sex,
                    StoreId = d.StoreId
                }).FirstAsync();              
            }

            if ( User == null)
            {
                this.User = new UserInfoModel()
                {
                    Name = "姓名",
                    IC = "IC",
                    Phone = "手机号"
                };
                this.PageDatas?.Clear();
                return;
            }

            this.ListPage.PageNumber = 1;
            await this.QueryDataAsync();
        }

        public async Task QueryDataAsync()
        {
            // Skips the query for a user without a real Id.
            if (User.Id == Guid.Empty)
            {
                return;
            }



            using (var db = SqlSugarClientHelper.NewSqlSugarClient())
            {
                // A left join keeps operations with no matching account; Account is then null.
                // Rows are newest first, filtered by user and the session's store.
                var res = await db.Queryable<UserOperates>()
                    .LeftJoin<Accounts>((o, a) => o.AccountId == a.Id)
                    .Where((o, a) => o.UserId == this.User.Id)
                    .Where((o, a) => o.StoreId == App.Session.StoreId)
                    .Select((o, a) => new UserOperateInfoModel()
                    {
                        Account = a.Account,
                        OTime = o.OTime,
                        Desc = o.Desc,
                        Operate = o.Operate,
                        Amount = o.Amount,
                        Count = o.Count
                    })
                    .OrderBy(o => o.OTime, OrderByType.Desc)
                    .ToPageListAsync(this.ListPage?.PageNumber ?? 1, this.ListPage?.PageSize ?? 20);

                PageDatas = new ObservableCollection<UserOperateInfoModel>(res);
            }

        }
    }
}
