/*
 * Lends one or more copies of a book to the member passed in. Loading wires the ISBN search
 * command and reads the store's rent price. QueryBookAsync fills the model's Book from the typed
 * ISBN, or fills it with a placeholder if no book matches. Operate_RentClick checks the input and
 * warns about low balance or stock. It then writes the new stock count, a stock entry, a rent
 * record and an operation log in one transaction, and closes with DialogResult true. Edit_Click
 * reopens the lookup after a successful edit.
 */
using GARTARIA.DatabaseModels;
using GARTARIA.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;

namespace GARTARIA
{

	/// <summary>
	/// Operate_OutBookWindow.xaml 的交互逻辑
	/// </summary>
	public partial class Operate_OutBookWindow : Window
	{
		/// <summary>
		/// The view model is resolved from the application's service container and becomes the
		/// DataContext, so bindings and the code-behind share one instance.
		/// </summary>
		OperateOutBookWindowModel operateOutBookWindowModel=App.Current.Services.GetService<OperateOutBookWindowModel>();
		public Operate_OutBookWindow(UserInfoModel userInfoModel)
		{
			InitializeComponent();
			DataContext = operateOutBookWindowModel;
			operateOutBookWindowModel.User = userInfoModel;
		}

		/// <summary>
		/// 窗体加载
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The command is created here, not in the view model, because it needs this window's
			// QueryBookAsync. It stores the ISBN as SearchKey before validating.
			operateOutBookWindowModel.ISBNSearchCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<string>(async (isbn) =>
			{
				operateOutBookWindowModel.SearchKey = isbn;
				var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
				var context = new ValidationContext(operateOutBookWindowModel);
				// The last argument validates every annotated property of the model, so any
				// invalid field blocks the search, not just SearchKey.
				if (!Validator.TryValidateObject(operateOutBookWindowModel, context, validationResults, true))
				{
					MessageWindowHelper.Show(Application.Current.MainWindow,  validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误");
					return;
				}
				await QueryBookAsync();
			});

			 isbnBox.Focus();

			using(var db= SqlSugarClientHelper.NewSqlSugarClient())
			{
				// Price comes from the current session store's RentPrice and is loaded once, when
				// the window opens.
				var store = await db.Queryable<Stores>().FirstAsync(d => d.Id==App.Session.StoreId);
				operateOutBookWindowModel.Price = store.RentPrice;

			}


		}

		/// <summary>
		/// 查询图书
		/// </summary>
		private async Task QueryBookAsync()
		{
			using (SqlSugar.SqlSugarClient db = SqlSugarClientHelper.NewSqlSugarClient())
			{
				//操作图书
				operateOutBookWindowModel.Book = await db.Queryable<GARTARIA.DatabaseModels.Books>().Where(d => d.ISBN == operateOutBookWindowModel.SearchKey)
						.Select(d => new GARTARIA.ViewModels.BookInfoModel
						{
							Id = d.Id,
							Name = d.Name,
							ISBN = d.ISBN,
							Author = d.Author,
							BookShelf = d.BookShelf,
							Pages = d.Pages,
							Pic = d.Pic,
							Press = d.Press,
							Url = d.Url,
							Count = d.Count,
							Year = d.Year,
							StoreId = d.StoreId,
							CTime = d.CTime
						}).FirstAsync();
			}
			//设置默认值
			if (operateOutBookWindowModel.Book is null)
			{ 
				// The placeholder leaves Id unset, so Operate_RentClick and Edit_Click see
				// Guid.Empty and treat it as no book chosen.
				operateOutBookWindowModel.Book =new GARTARIA.ViewModels.BookInfoModel
				{ 
					 ISBN= "ISBN",
					 Name="书名",
					 Author="作者",
					 Press="出版社",
					 BookShelf="书架"
				};
			}
		
		}



		/// <summary>
		/// 借出
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Operate_RentClick(object sender, RoutedEventArgs e)
		{
			// This catches the placeholder from QueryBookAsync.
			if (operateOutBookWindowModel.Book.Id == Guid.Empty)
			{
				MessageWindowHelper.Show(this, "请选择图书");
				return;
			}
			//数据验证
			var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
			var context = new ValidationContext(operateOutBookWindowModel);
			if (!Validator.TryValidateObject(operateOutBookWindowModel, context, validationResults, true))
			{
                MessageWindowHelper.Show(this, validationResults.FirstOrDefault()?.ErrorMessage ?? "输入错误");
				return;
			}
			// RentDay below 1 means the expected return is not after the lend date, so it is
			// rejected even when the annotations pass.
			if(operateOutBookWindowModel.RentDay<1)
			{
				MessageWindowHelper.Show(this, "预计归还日期不能小于借出日期");
				return;
			}
			using (var db = SqlSugarClientHelper.NewSqlSugarClient())
			{
				var user= await db.Queryable<Users>().FirstAsync(d=>d.Id== operateOutBookWindowModel.User.Id);
				// A balance lower than the estimated amount only asks for confirmation; the rent
				// record stores EAmount, and nothing is charged here.
				if(user.Balance< operateOutBookWindowModel.EAmount)
				{
					if(!MessageWindowHelper.Show(this, "当前账户余额低于预计金额，确认是否继续借出！"))
					{
						return;
					}
				}
				var book=await db.Queryable<Books>().FirstAsync(d=>d.Id==operateOutBookWindowModel.Book.Id);
				// The displayed count is refreshed from the database, so the stock note's "before"
				// value is the current stock, not the value shown when searching.
				operateOutBookWindowModel.Book.Count = book.Count;
				if(book.Count< operateOutBookWindowModel.Count)
				{
					if (!MessageWindowHelper.Show(this, "当前图书库存低于借出数量，确认是否继续借出！"))
					{
						return;
					}
				}
				int newBookCount = operateOutBookWindowModel.Book.Count - operateOutBookWindowModel.Count;
				// Stock is clamped at zero when more copies are lent than are on hand. For
				// example, 3 in stock and 5 lent gives -2, so 0 is stored and the note reads "3 →
				// 0".
				book.Count = newBookCount < 1 ? 0 : newBookCount;
				try
				{
					// The book update and the three inserts commit together or are all rolled
					// back.
					db.BeginTran();
					await db.Updateable(book).ExecuteCommandAsync();
					await db.Insertable(new BookStocks
					{ 
						 Id=Guid.NewGuid(),
						 AccountId= App.Session.AccountId,
						 BookId=book.Id,
						 Count=-operateOutBookWindowModel.Count,
						 CTime=DateTime.Now,
						 Note =$"借出图书（{operateOutBookWindowModel.Book.Count} → {book.Count}）",
						 UserId=operateOutBookWindowModel.User.Id
					}).ExecuteCommandAsync();
                   
					//借出记录
					await db.Insertable(new UserRents
					{
						AccountId = App.Session.AccountId,
						Id = Guid.NewGuid(),
						Note =operateOutBookWindowModel.Note,
						UserId = user.Id,
						Amount = 0.00M,
						EAmount = operateOutBookWindowModel.EAmount,
						BookId = book.Id,
						Count = operateOutBookWindowModel.Count,
						ERTime = operateOutBookWindowModel.ERTime,
						LTime = operateOutBookWindowModel.LTime
					}).ExecuteCommandAsync();
					//用户记录
					await db.Insertable(new UserOperates
					{
						Id = Guid.NewGuid(),
						UserId = user.Id,
						StoreId = App.Session.StoreId.Value,
						AccountId = App.Session.AccountId,
						Amount = 0.00M,
						Count = operateOutBookWindowModel.Count,
						Desc=
						$"图书借出（{operateOutBookWindowModel.LTime:yyyy-MM-dd}→{operateOutBookWindowModel.ERTime:yyyy-MM-dd}）；{book?.Name}（{book?.ISBN}）",
						Operate="借书",
						OTime=DateTime.Now
					}).ExecuteCommandAsync();
					db.CommitTran();
				}
				catch(Exception ex) { 
					// After rollback the window stays open, so the operator can retry.
					db.RollbackTran();
					NLog.LogManager.GetCurrentClassLogger().Error(ex);
					MessageWindowHelper.Show(this, "操作失败，请稍后再试！");
					return;

				}
			}
			MessageWindowHelper.Show(this, "借出成功！");
            // DialogResult true tells the caller the loan was saved.
            DialogResult = true;
            Close();

        }

		/// <summary>
		/// 编辑图书
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Edit_Click(object sender, RoutedEventArgs e)
		{
			var book = (sender as Button)?.Tag as GARTARIA.ViewModels.BookInfoModel;
			if(book.Id==Guid.Empty){
				return;
			}
			// The book is queried again only when the edit dialog reports success; the search
			// reuses SearchKey, so an edited ISBN would no longer match.
			if(new Book_AddWindow(book){ Owner=this}.ShowDialog()==true)
			{
				await QueryBookAsync();
			}
		}
	}
}
