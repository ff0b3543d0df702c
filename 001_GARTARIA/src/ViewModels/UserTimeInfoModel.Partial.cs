/*
 * Adds display properties and a check-out command to the member visit record. TMinute and
 * OutStoreVisibility both depend on whether OTime is set: an open visit shows the check-out button
 * and no duration. OutStore loads the member and this visit's open record for the session's store,
 * then shows a modal check-out dialog with both. If the dialog is confirmed, it broadcasts a
 * change message carrying this model.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace GARTARIA.ViewModels
{
    public partial class UserTimeInfoModel
    {
        /// <summary>
        /// 会员停留时间
        /// </summary>
        public string TMinute
        {
            get
            {
                if (OTime == null)
                {
                    return "";
                }
                else
                {
                    // The f0 format rounds to whole minutes. For example, an entry at 10:00 and an
                    // exit at 11:29:40 gives 89.67 minutes, shown as "90分钟".
                    return $"{(OTime.Value - ITime).TotalMinutes:f0}分钟";
                }
            }
        }
        //虚拟属性-界面用-出场按钮是否可见
        public Visibility OutStoreVisibility { get => OTime != null ? Visibility.Collapsed : Visibility.Visible; }


        /// <summary>
        /// 出场
        /// </summary>
        /// <returns></returns>
        [CommunityToolkit.Mvvm.Input.RelayCommand]
        public async Task OutStore()
        {
            using var dbClient = SqlSugarClientHelper.NewSqlSugarClient();
            var user = await dbClient.Queryable<DatabaseModels.Users>().
                Select(d => new UserInfoModel()
                {
                    Id = d.Id,
                    IC = d.IC,
                    Balance = d.Balance,
                    CTime = d.CTime,
                    Expire = d.Expire,
                    Name = d.Name,
                    Note = d.Note,
                    Phone = d.Phone,
                    Pic = d.Pic,
                    Sex = d.Sex,
                }).FirstAsync(d => d.Id == UserId);
            if (user == null)
            {
                MessageWindowHelper.Show(App.Current.MainWindow, "没有查到会员信息！", false);
                return;
            }

            //只查询本店进场记录
            var userTime = await dbClient.Queryable<DatabaseModels.UserTimes>().Where(d => d.StoreId == App.Session.StoreId).Where(d => d.Id == Id).FirstAsync(d => d.OTime == null);
            if (userTime == null)
            {
                MessageWindowHelper.Show(Application.Current.MainWindow, "没有查到进场记录！", false);
                return;
            }

            var result = new Operate_OutStoreWindow(user, userTime) { Owner = Application.Current.MainWindow }.ShowDialog();
            if (result == true)
            {
                // This message is sent only when the dialog returns true, so cancelling or closing
                // the dialog notifies no one.
                WeakReferenceMessenger.Default.Send(new ValueChangedMessages.UserTimeInfoModelChangedMessage(this));
            }
        }
    }
}
