-- Digitized files of an archive record: the advanced search's "Avec numérisation" keeps the records having a row here.
create table xdNum (
    xdNumID int identity primary key,
    xdNumIDsdDpt int not null,
    xdNumFichier nvarchar(400) null
);
create index IX_xdNum_sdDpt on xdNum(xdNumIDsdDpt);
