/*
 * Holds one user operation record; the toolkit's source generator turns each field into a property
 * that raises change notifications for binding.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

public partial class UserOperateInfoModel : ObservableObject
{
    [ObservableProperty] public DateTime? oTime;
    [ObservableProperty] public string? operate;
    [ObservableProperty] public int? count;
    /// <summary>
    /// Unlike its neighbours, amount is non-nullable, so it starts at zero rather than null.
    /// </summary>
    [ObservableProperty] public decimal amount;
    [ObservableProperty] public string? account;
    [ObservableProperty] public string? desc;
}
