/*
 * Change messages sent through WeakReferenceMessenger; each carries the model it is named after in Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using GARTARIA.ViewModels;

namespace GARTARIA.ValueChangedMessages
{
    /// <summary>
    /// Receivers such as BookListWindowModel compare Value by reference with their own
    /// ListPageControlModel. So one message type serves every paged list, and only the owner of the
    /// changed pager reacts.
    /// </summary>
    public class ListPageControlModelChangedMessage : ValueChangedMessage<ListPageControlModel>
    {
        public ListPageControlModelChangedMessage(ListPageControlModel value) : base(value) { }
    }

    public class AccountInfoModelChangedMessage : ValueChangedMessage<AccountInfoModel>
    {
        public AccountInfoModelChangedMessage(AccountInfoModel value) : base(value) { }
    }

    public class UserInfoModelChangedMessage : ValueChangedMessage<UserInfoModel>
    {
        public UserInfoModelChangedMessage(UserInfoModel value) : base(value) { }
    }

    public class StoreInfoModelChangedMessage : ValueChangedMessage<StoreInfoModel>
    {
        public StoreInfoModelChangedMessage(StoreInfoModel value) : base(value) { }
    }

    /// <summary>
    /// BookListWindowModel handles this message by reloading its current page without looking at
    /// Value, so any book change refreshes an open book list.
    /// </summary>
    public class BookInfoModelChangedMessage : ValueChangedMessage<BookInfoModel>
    {
        public BookInfoModelChangedMessage(BookInfoModel value) : base(value) { }
    }

    public class BookShelfInfoChangedMessage : ValueChangedMessage<BookShelfInfoModel>
    {
        public BookShelfInfoChangedMessage(BookShelfInfoModel value) : base(value) { }
    }

    public class ComboInfoModelChangedMessage : ValueChangedMessage<ComboInfoModel>
    {
        public ComboInfoModelChangedMessage(ComboInfoModel value) : base(value) { }
    }

    public class UserRentInfoModelChangedMessage : ValueChangedMessage<UserRentInfoModel>
    {
        public UserRentInfoModelChangedMessage(UserRentInfoModel value) : base(value) { }
    }

    public class UserTimeInfoModelChangedMessage : ValueChangedMessage<UserTimeInfoModel>
    {
        public UserTimeInfoModelChangedMessage(UserTimeInfoModel value) : base(value) { }
    }
}
