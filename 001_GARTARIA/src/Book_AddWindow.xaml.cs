/*
 * Hosts the book form in two modes. The parameterless constructor opens it empty for adding. The
 * BookInfoModel constructor copies an existing book's fields into the view model, retitles the
 * window and locks the ISBN for editing.
 */
using GARTARIA.ViewModels;

using Microsoft.Extensions.DependencyInjection;

using System;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{
    /// <summary>
    /// Book_AddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Book_AddWindow : Window
    {
        /// <summary>
        /// Resolved in the field initializer, which runs before either constructor body, so both
        /// constructors can bind it as DataContext.
        /// </summary>
        public readonly BookAddWindowModel bookAddWindowModel = App.Current.Services.GetService<BookAddWindowModel>()!;
        public Book_AddWindow()
        {
            InitializeComponent();
            DataContext = bookAddWindowModel;
        }

        public Book_AddWindow(BookInfoModel bookInfoModel)
        {
            bookAddWindowModel = App.Current.Services.GetService<BookAddWindowModel>()!;
            InitializeComponent();
            DataContext = bookAddWindowModel;
            bookAddWindowModel.EditBookId = bookInfoModel?.Id;
            bookAddWindowModel.EditBookCount = bookInfoModel.Count;
            bookAddWindowModel.WindowTitle = "编辑图书";
            // In edit mode the ISBN stays fixed while the other fields can change.
            bookAddWindowModel.ISBNIsReadOnly = true;
            bookAddWindowModel.ISBN = bookInfoModel?.ISBN;
            bookAddWindowModel.Name = bookInfoModel?.Name;
            bookAddWindowModel.Author = bookInfoModel?.Author;
            bookAddWindowModel.Pic = bookInfoModel?.Pic;
            bookAddWindowModel.Url = bookInfoModel?.Url;
            bookAddWindowModel.Count = bookInfoModel.Count;
            bookAddWindowModel.Press = bookInfoModel?.Press;
            bookAddWindowModel.BookShelf = bookInfoModel?.BookShelf;
            bookAddWindowModel.Pages = bookInfoModel?.Pages;
            bookAddWindowModel.Year = bookInfoModel?.Year;
            // A book without a store falls back to the session's current store, which requires
            // App.Session and its StoreId to be set.
            bookAddWindowModel.StoreId = bookInfoModel?.StoreId ?? App.Session.StoreId.Value;
            bookAddWindowModel.CTime = bookInfoModel?.CTime ?? DateTime.Now;
        }
    }
}
