-- Corrections de listes en attente de validation (dbListsCorrectionsTool, dbPopupForListsCorrectionsValidations).
-- dbListsCorrectionsIDdbZone : la zone (dbZone) dont la liste (dbZoneTableName) est corrigée ;
-- WrongID/RightID : ids (<liste>ID) de la valeur erronée et de la bonne ; WrongValue/RightValue : leurs textes ;
-- Login : suGenID de l'auteur de la demande.
create table dbListsCorrections(
    dbListsCorrectionsID int identity(1,1) not null primary key,
    dbListsCorrectionsIDdbZone int not null,
    dbListsCorrectionsWrongID int not null,
    dbListsCorrectionsRightID int not null,
    dbListsCorrectionsWrongValue nvarchar(400) not null default '',
    dbListsCorrectionsRightValue nvarchar(400) not null default '',
    dbListsCorrectionsLogin int not null,
    dbListsCorrectionsDate datetime not null default getdate()
);
GO
