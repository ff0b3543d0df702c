-- GARTARIA's store database (SQL Server): the ten tables of GARTARIA.DatabaseModels, named as the
-- classes and their properties, and the rows the program takes for granted.

CREATE TABLE [Stores] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(50) NOT NULL,
    [Address] NVARCHAR(500) NOT NULL,
    [TelPhone] NVARCHAR(50) NOT NULL,
    [TimePrice] DECIMAL(18, 2) NOT NULL,
    [RentPrice] DECIMAL(18, 2) NOT NULL,
    [Print] BIT NOT NULL,
    [Index] INT IDENTITY(1, 1) NOT NULL
);

CREATE TABLE [Accounts] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [Account] NVARCHAR(20) NOT NULL,
    [Password] NVARCHAR(64) NOT NULL,
    [Role] INT NOT NULL,
    [StoreId] UNIQUEIDENTIFIER NOT NULL,
    [Note] NVARCHAR(500) NULL
);

CREATE TABLE [Books] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [StoreId] UNIQUEIDENTIFIER NOT NULL,
    [ISBN] NVARCHAR(13) NOT NULL,
    [Name] NVARCHAR(500) NOT NULL,
    [Author] NVARCHAR(500) NULL,
    [Press] NVARCHAR(500) NULL,
    [Pages] NVARCHAR(50) NULL,
    [Year] NVARCHAR(50) NULL,
    [Pic] NVARCHAR(500) NULL,
    [Url] NVARCHAR(500) NULL,
    [BookShelf] NVARCHAR(50) NOT NULL,
    [Count] INT NOT NULL,
    [CTime] DATETIME NOT NULL
);

CREATE TABLE [BookStocks] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [BookId] UNIQUEIDENTIFIER NOT NULL,
    [AccountId] UNIQUEIDENTIFIER NOT NULL,
    [UserId] UNIQUEIDENTIFIER NULL,
    [Count] INT NOT NULL,
    [CTime] DATETIME NOT NULL,
    [Note] NVARCHAR(500) NULL
);

CREATE TABLE [Users] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [StoreId] UNIQUEIDENTIFIER NOT NULL,
    [IC] NVARCHAR(20) NOT NULL,
    [Name] NVARCHAR(20) NOT NULL,
    [Phone] NVARCHAR(20) NULL,
    [Sex] NVARCHAR(10) NULL,
    [Pic] NVARCHAR(500) NULL,
    [Note] NVARCHAR(500) NULL,
    [CTime] DATETIME NOT NULL,
    [Expire] DATETIME NOT NULL,
    [Balance] DECIMAL(18, 2) NOT NULL
);

CREATE TABLE [UserRents] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [UserId] UNIQUEIDENTIFIER NOT NULL,
    [BookId] UNIQUEIDENTIFIER NOT NULL,
    [AccountId] UNIQUEIDENTIFIER NOT NULL,
    [Count] INT NOT NULL,
    [LTime] DATETIME NOT NULL,
    [ERTime] DATETIME NOT NULL,
    [RTime] DATETIME NULL,
    [Amount] DECIMAL(18, 2) NULL,
    [EAmount] DECIMAL(18, 2) NOT NULL,
    [Note] NVARCHAR(500) NULL
);

CREATE TABLE [UserTimes] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [UserId] UNIQUEIDENTIFIER NOT NULL,
    [StoreId] UNIQUEIDENTIFIER NOT NULL,
    [AccountId] UNIQUEIDENTIFIER NOT NULL,
    [ITime] DATETIME NOT NULL,
    [OTime] DATETIME NULL,
    [Amount] DECIMAL(18, 2) NOT NULL,
    [EAmount] DECIMAL(18, 2) NOT NULL,
    [Note] NVARCHAR(500) NULL
);

CREATE TABLE [UserTrades] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [UserId] UNIQUEIDENTIFIER NOT NULL,
    [StoreId] UNIQUEIDENTIFIER NOT NULL,
    [AccountId] UNIQUEIDENTIFIER NOT NULL,
    [Amount] DECIMAL(18, 2) NOT NULL,
    [Balance] DECIMAL(18, 2) NOT NULL,
    [Type] NVARCHAR(20) NOT NULL,
    [Note] NVARCHAR(500) NULL,
    [CTime] DATETIME NOT NULL,
    [OrderNumber] NVARCHAR(50) NULL,
    [Index] INT IDENTITY(1, 1) NOT NULL
);

CREATE TABLE [UserOperates] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [UserId] UNIQUEIDENTIFIER NOT NULL,
    [StoreId] UNIQUEIDENTIFIER NOT NULL,
    [AccountId] UNIQUEIDENTIFIER NOT NULL,
    [Amount] DECIMAL(18, 2) NOT NULL,
    [Count] INT NOT NULL,
    [Desc] NVARCHAR(1000) NOT NULL,
    [Operate] NVARCHAR(20) NOT NULL,
    [OTime] DATETIME NOT NULL
);

CREATE TABLE [Combos] (
    [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(50) NOT NULL,
    [Month] INT NOT NULL,
    [Price] DECIMAL(18, 2) NOT NULL
);

-- The first store and its administrator (login admin / 123456; the password is stored as the
-- uppercase MD5 hex that MD5CryptoHelper gives); neither can be deleted.
INSERT INTO [Stores] ([Id], [Name], [Address], [TelPhone], [TimePrice], [RentPrice], [Print])
VALUES ('6b13d5b6-7172-4293-a873-50d3b3d31849', N'总店', N'', N'', 0, 0, 0);

INSERT INTO [Accounts] ([Id], [Account], [Password], [Role], [StoreId], [Note])
VALUES ('d539495c-5d0d-4600-92f6-c8cebf6df31e', N'admin', N'E10ADC3949BA59ABBE56E057F20F883E', 1, '6b13d5b6-7172-4293-a873-50d3b3d31849', N'管理员');

-- The renewal plans: the program lists them and edits their prices, but adds none.
INSERT INTO [Combos] ([Id], [Name], [Month], [Price]) VALUES
    (NEWID(), N'月卡', 1, 0),
    (NEWID(), N'季卡', 3, 0),
    (NEWID(), N'半年卡', 6, 0),
    (NEWID(), N'年卡', 12, 0);
