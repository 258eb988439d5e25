-- Northwind schema: the tables this program uses, in plain T-SQL.
CREATE TABLE [dbo].[Customers] (
    [CustomerID] nchar(5) NOT NULL PRIMARY KEY,
    [CompanyName] nvarchar(40) NOT NULL,
    [ContactName] nvarchar(30) NULL,
    [ContactTitle] nvarchar(30) NULL,
    [Address] nvarchar(60) NULL,
    [City] nvarchar(15) NULL,
    [Region] nvarchar(15) NULL,
    [PostalCode] nvarchar(10) NULL,
    [Country] nvarchar(15) NULL,
    [Phone] nvarchar(24) NULL,
    [Fax] nvarchar(24) NULL
);
INSERT INTO [dbo].[Customers] ([CustomerID], [CompanyName], [ContactName], [ContactTitle], [Address], [City], [Region], [PostalCode], [Country], [Phone], [Fax]) VALUES
    ('ALFKI', 'Alfreds Futterkiste', 'Maria Anders', 'Sales Representative', 'Obere Str. 57', 'Berlin', NULL, '12209', 'Germany', '030-0074321', '030-0076545'),
    ('BONAP', 'Bon app''', 'Laurence Lebihan', 'Owner', '12, rue des Bouchers', 'Marseille', NULL, '13008', 'France', '91.24.45.40', '91.24.45.41'),
    ('CHOPS', 'Chop-suey Chinese', 'Yang Wang', 'Owner', 'Hauptstr. 29', 'Bern', NULL, '3012', 'Switzerland', '0452-076545', NULL),
    ('DUMON', 'Du monde entier', 'Janine Labrune', 'Owner', '67, rue des Cinquante Otages', 'Nantes', NULL, '44000', 'France', '40.67.88.88', '40.67.89.89'),
    ('ERNSH', 'Ernst Handel', 'Roland Mendel', 'Sales Manager', 'Kirchgasse 6', 'Graz', NULL, '8010', 'Austria', '7675-3425', '7675-3426'),
    ('LAZYK', 'Lazy K Kountry Store', 'John Steel', 'Marketing Manager', '12 Orchestra Terrace', 'Walla Walla', 'WA', '99362', 'USA', '(509) 555-7969', '(509) 555-6221'),
    ('QUICK', 'QUICK-Stop', 'Horst Kloss', 'Accounting Manager', 'Taucherstraße 10', 'Cunewalde', NULL, '01307', 'Germany', '0372-035188', NULL);
CREATE TABLE [dbo].[Employees] (
    [EmployeeID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [LastName] nvarchar(20) NOT NULL,
    [FirstName] nvarchar(10) NOT NULL,
    [Title] nvarchar(30) NULL,
    [TitleOfCourtesy] nvarchar(25) NULL,
    [BirthDate] datetime NULL,
    [HireDate] datetime NULL,
    [Address] nvarchar(60) NULL,
    [City] nvarchar(15) NULL,
    [Region] nvarchar(15) NULL,
    [PostalCode] nvarchar(10) NULL,
    [Country] nvarchar(15) NULL,
    [HomePhone] nvarchar(24) NULL,
    [Extension] nvarchar(4) NULL,
    [Notes] ntext NULL,
    [ReportsTo] int NULL,
    [PhotoPath] nvarchar(255) NULL
);
CREATE TABLE [dbo].[Orders] (
    [OrderID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CustomerID] nchar(5) NULL,
    [EmployeeID] int NULL,
    [OrderDate] datetime NULL,
    [RequiredDate] datetime NULL,
    [ShippedDate] datetime NULL,
    [ShipVia] int NULL,
    [Freight] money NULL,
    [ShipName] nvarchar(40) NULL,
    [ShipAddress] nvarchar(60) NULL,
    [ShipCity] nvarchar(15) NULL,
    [ShipRegion] nvarchar(15) NULL,
    [ShipPostalCode] nvarchar(10) NULL,
    [ShipCountry] nvarchar(15) NULL
);
CREATE TABLE [dbo].[Products] (
    [ProductID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ProductName] nvarchar(40) NOT NULL,
    [SupplierID] int NULL,
    [CategoryID] int NULL,
    [QuantityPerUnit] nvarchar(20) NULL,
    [UnitPrice] money NULL,
    [UnitsInStock] smallint NULL,
    [UnitsOnOrder] smallint NULL,
    [ReorderLevel] smallint NULL,
    [Discontinued] bit NOT NULL
);
CREATE TABLE [dbo].[Region] (
    [RegionID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RegionDescription] nchar(50) NOT NULL
);
CREATE TABLE [dbo].[Shippers] (
    [ShipperID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CompanyName] nvarchar(40) NOT NULL,
    [Phone] nvarchar(24) NULL
);
CREATE TABLE [dbo].[Territories] (
    [TerritoryID] nvarchar(20) NOT NULL PRIMARY KEY,
    [TerritoryDescription] nchar(50) NOT NULL,
    [RegionID] int NOT NULL
);
CREATE TABLE [dbo].[Admin] (
    [Name] nvarchar(50) NOT NULL PRIMARY KEY,
    [Password] nchar(32) NOT NULL,
    [RightGroupID] int NOT NULL
);
-- The administrator "admin", password "admin" (its MD5, as SafeConfig.GetMD5 gives it).
INSERT INTO [dbo].[Admin] ([Name], [Password], [RightGroupID]) VALUES ('admin', '21232f297a57a5a743894a0e4a801fc3', 1);
