/*
 * Code-behind for a system page that lets the user replace the auth code, a user GUID that links
 * this device to a user record. The edit button toggles two modes kept in the shared view model:
 * read-only display and editable entry. Confirming a GUID that matches an existing user reassigns
 * this device's row to that user and restarts the app. Any other input shows an error and reverts
 * the field.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARTARIA.DatabaseModels;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace GARTARIA;

public partial class Menu_SystemPage : Page
{
    /// <summary>
    /// The handlers change the page only by setting properties on this instance, which is also the
    /// DataContext the view binds to.
    /// </summary>
    private readonly SystemPageModel systemPageModel =
        App.Current.Services.GetService<SystemPageModel>()!;

    public Menu_SystemPage()
    {
        InitializeComponent();
        DataContext = systemPageModel;
    }

    private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
    {
        _ = Process.Start(new ProcessStartInfo()
        {
            FileName = "https://homepage.example/product.html",
            UseShellExecute = true
        });
    }

    private async void EditAuthCode_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // Read-only means display mode, so the first click switches to editing, shows the cancel
        // button and selects the whole code so typing replaces it.
        if (systemPageModel.EditIsReadOnly)
        {
            systemPageModel.EditBorderThickness = new(1);
            systemPageModel.EditText = "确定";
            systemPageModel.CancelVisibility = Visibility.Visible;
            systemPageModel.EditIsReadOnly = false;
            authCode.SelectAll();
            authCode.Focus();
        }
        else
        {
            // Blank input, or the unchanged current code compared with App.AuthCode upper-cased,
            // skips the database and only restores display mode.
            if (!string.IsNullOrWhiteSpace(systemPageModel.AuthCode) &&
                systemPageModel.AuthCode != App.AuthCode.ToUpper())
            {
                // Text that is not a GUID, or a GUID with no matching user, falls through to the
                // invalid-identifier message.
                if (Guid.TryParse(systemPageModel.AuthCode, out Guid processUserId))
                {
                    using SqlSugarClient usersSqlSugarClient = SqlSugarClientHelper.NewUsersSqlSugarClient();
                    ProcessUsers? processUsers = await usersSqlSugarClient.Queryable<ProcessUsers>()
                        .FirstAsync(d => d.Id == processUserId);
                    if (processUsers is not null)
                    {
                        ProcessDevices processDevices = await usersSqlSugarClient.Queryable<ProcessDevices>()
                            .FirstAsync(d => d.DeviceId == App.DeviceId);
                        // Reassigning this device's user id is what makes the new code take
                        // effect; the app restarts instead of refreshing its state in place.
                        processDevices.ProcessUserId = processUserId;
                        _ = await usersSqlSugarClient.Updateable<ProcessDevices>(processDevices).ExecuteCommandAsync();
                        _ = MessageWindowHelper.Show(App.Current.MainWindow, "修改成功，软件即将重新启动！", false);
                        // Launches a new copy of the current executable before shutting this one
                        // down; the return skips the revert below.
                        _ = Process.Start(Process.GetCurrentProcess()?.MainModule?.FileName!);
                        App.Current.Shutdown();
                        return;
                    }
                }

                _ = MessageWindowHelper.Show(App.Current.MainWindow, "无效的用户标识！", false);
            }

            // Shared exit for unchanged and failed edits that restores the stored code, the
            // display-mode styling and an empty selection.
            systemPageModel.AuthCode = App.AuthCode.ToUpper();
            systemPageModel.EditBorderThickness = new(0);
            systemPageModel.EditText = "修改";
            systemPageModel.CancelVisibility = Visibility.Collapsed;
            systemPageModel.EditIsReadOnly = true;
            authCode.Select(0, 0);
        }
    }

    /// <summary>
    /// Performs the same reset as the end of the edit handler and discards whatever was typed.
    /// </summary>
    private void CancelAuthCode_MouseUp(object sender, MouseButtonEventArgs e)
    {
        systemPageModel.AuthCode = App.AuthCode.ToUpper();
        systemPageModel.EditBorderThickness = new(0);
        systemPageModel.EditText = "修改";
        systemPageModel.CancelVisibility = Visibility.Collapsed;
        systemPageModel.EditIsReadOnly = true;
        authCode.Select(0, 0);
    }
}
