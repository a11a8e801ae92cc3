CREATE TABLE Categories (CategoryId INTEGER PRIMARY KEY AUTOINCREMENT, Name varchar(30) NOT NULL);
CREATE TABLE Customers (CustomerId INTEGER PRIMARY KEY AUTOINCREMENT, Name varchar(50) NOT NULL, City varchar(40) NULL,
  Active bit NULL, Joined datetime NULL, CategoryId int NULL, Credit money NULL);
CREATE TABLE Orders (OrderId INTEGER PRIMARY KEY AUTOINCREMENT, CustomerId int NOT NULL REFERENCES Customers (CustomerId), Item varchar(40) NOT NULL,
  Amount money NULL, Qty smallint NULL);
INSERT INTO Categories (Name) VALUES ('Retail'), ('Trade');
INSERT INTO Customers (Name, City, Active, Joined, CategoryId, Credit) VALUES
  ('Alice', 'Leeds', 1, '2023/1/15', 1, 10.5), ('Bob', NULL, 0, '2024/3/5', 2, 20), ('Carol', 'York', 1, '2022/7/1', 2, 0);
INSERT INTO Orders (CustomerId, Item, Amount, Qty) VALUES (1, 'Lamp', 12.5, 1), (1, 'Desk', 80, 1), (2, 'Chair', 40, 4), (3, 'Vase', NULL, 2);
CREATE UNIQUE INDEX CustomerNames ON Customers (Name);
