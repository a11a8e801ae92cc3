CREATE TABLE Categories (CategoryId INTEGER PRIMARY KEY AUTOINCREMENT, Name varchar(30) NOT NULL);
CREATE TABLE Customers (CustomerId INTEGER PRIMARY KEY AUTOINCREMENT, Name varchar(50) NOT NULL, City varchar(40) NULL,
  Active bit NULL, Joined datetime NULL, CategoryId int NULL);
CREATE TABLE Orders (OrderId INTEGER PRIMARY KEY AUTOINCREMENT, CustomerId int NOT NULL REFERENCES Customers (CustomerId),
  Item varchar(40) NOT NULL, Amount money NULL);
INSERT INTO Categories (Name) VALUES ('Retail'), ('Trade'), ('Wholesale');
INSERT INTO Customers (Name, City, Active, Joined, CategoryId) VALUES
  ('Ada Lovelace', 'London', 1, '2021/12/10', 1), ('Blaise Pascal', 'Paris', 1, '2022/6/19', 2),
  ('Charles Babbage', 'Teignmouth', 0, '2023/12/26', 3), ('Grace Hopper', 'New York', 1, '2024/12/9', 2);
INSERT INTO Orders (CustomerId, Item, Amount) VALUES (1, 'Engine notes', 12.5), (1, 'Loom cards', 30), (3, 'Gears', 99.95), (4, 'Compiler', 250);
