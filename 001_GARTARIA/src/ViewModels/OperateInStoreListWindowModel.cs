/*
 * Backs the list of members now in the session's store (entries with no leave time), loaded when
 * the window loads; the window hands the chosen row back to the work page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GARTARIA.DatabaseModels;
using System.Collections.ObjectModel;

namespace GARTARIA.ViewModels
{
    public partial class OperateInStoreListWindowModel : ObservableObject
    {
        [ObservableProperty]
        public ObservableCollection<UserInfoModel>? userCollection;

        [ObservableProperty]
        public string? windowTitle;

        public OperateInStoreListWindowModel()
        {
            WindowTitle = "在场会员";
        }

        [RelayCommand]
        public async Task WindowLoaded()
        {
            using var db = SqlSugarClientHelper.NewSqlSugarClient();
            var users = await db.Queryable<UserTimes>()
                .LeftJoin<Users>((t, u) => t.UserId == u.Id)
                .Where((t, u) => t.StoreId == App.Session.StoreId)
                .Where((t, u) => t.OTime == null)
                .Select((t, u) => new UserInfoModel
                {
                    Id = u.Id,
                    IC = u.IC,
                    Name = u.Name,
                    Phone = u.Phone,
                    Sex = u.Sex,
                    Pic = u.Pic,
                    Note = u.Note,
                    CTime = u.CTime,
                    Expire = u.Expire,
                    Balance = u.Balance,
                    StoreId = u.StoreId
                })
                .ToListAsync();
            UserCollection = new ObservableCollection<UserInfoModel>(users);
        }
    }
}
