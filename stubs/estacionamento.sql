-- Stand-in for the parking system's database (SQL Server in its home): the one table estat-ger reads, on PostgreSQL.
create table movimento (movId serial primary key, movDatEnt timestamp not null, movDatSai timestamp);
