-- AlphaII: the SQL Server database of torriVan (dox@ML).
-- Run on an empty server: creates the database, the tables and columns that the program's
-- statements name, and the few rows without which it cannot start.
-- Booleans are int: -1/0 (suGenActif) or 1/0 (the metadata flags), as the program compares them.
-- Ids of central tables and news are not identity: they come from riMax (or max + 1 for suGen).
-- Logins of the seeded users: password 'torrivan' (user 39, employee), 'direction' (user 40, direction).
-- File in UTF-8 (sqlcmd -f 65001 -i AlphaII.sql).

create database AlphaII collate French_CI_AS; -- the code mixes the case of names (acTus/actus, Indic/indIC)
go
use AlphaII;
go

------------------------------------------------------------------------------------------------
-- Users and time clocking
------------------------------------------------------------------------------------------------
create table suGen (
    suGenID int not null primary key,
    suGenFirstName nvarchar(50) null,
    suGenName nvarchar(50) null,
    suGenInitiales nvarchar(10) not null default '',
    suGenHoraire nvarchar(50) null,                 -- password of the login window
    suGenHebdo int not null default 0,              -- weekly contract hours (0: no clocking)
    suGenDirection int not null default 0,          -- 0: employee (clocks in); else: direction (sees every employee)
    suGenGrp int not null default 0,                -- 1: full rights on the encoding windows
    suGenEncodageLevel int not null default 0,      -- 1: may validate lists corrections
    suGenActif int not null default 0               -- -1: active, 0: not
);

-- Staff who clock in (formPointageAdmin lists them); contract hours are suGenHebdo.
create table suQuo (
    suQuoID int identity primary key,
    suQuoIDsuGen int not null
);
create index IX_suQuo_suGen on suQuo(suQuoIDsuGen);

-- One row a day and employee: arrival, break start, break end, departure as text (ToLongTimeString: "08:30:00", "8:30:00 AM").
create table horAir (
    horID int identity primary key,
    horIDsuGen int not null,
    horYear int not null,
    horMonth int not null,
    horDay int not null,
    horWeek int null,
    horTime1 nvarchar(20) null,
    horTime2 nvarchar(20) null,
    horTime3 nvarchar(20) null,
    horTime4 nvarchar(20) null
);
create index IX_horAir_day on horAir(horIDsuGen, horYear, horMonth, horDay);

-- Absence types; cgsTypImage is an App.xaml resource key.
create table cgsTyp (
    cgsTypID int not null primary key,
    cgsTypTexte nvarchar(50) not null,
    cgsTypImage nvarchar(50) not null
);

-- Absences: from day D to day F; conGesDuree in minutes, 0 = the whole contract day.
create table conGes (
    conGesID int identity primary key,
    conGesIDsuGen int not null,
    conGesType int not null,                        -- cgsTypID
    conGesYearD int not null,
    conGesMonthD int not null,
    conGesDayD int not null,
    conGesYearF int not null,
    conGesMonthF int not null,
    conGesDayF int not null,
    conGesDuree int not null default 0,
    conGesComm nvarchar(1000) null
);
create index IX_conGes_suGen on conGes(conGesIDsuGen);

-- Holidays and closing days.
create table cgsOff (
    cgsOffID int identity primary key,
    cgsOffYear int not null,
    cgsOffMonth int not null,
    cgsOffDay int not null
);

------------------------------------------------------------------------------------------------
-- Metadata of the encoding window (formEncodage2): databases, tables, field groups, fields, zones
------------------------------------------------------------------------------------------------
create table dbDBase (
    dbDBaseID int not null primary key,
    dbDBaseNom nvarchar(100) not null,
    dbDBaseInitiale nvarchar(10) not null
);

-- Tables of a database's records: the central one (dbTableFinalField=1) and its cross tables.
create table dbTable (
    dbTableID int not null primary key,
    dbTableName nvarchar(128) not null,
    dbTableDb int not null,                          -- dbDBaseID
    dbTableFinalField int not null default 0,        -- 1: central table (one row per record, id <table>ID)
    dbTableIDField nvarchar(128) not null default '', -- column holding the central record's id; '': <table>ID<central table>
    dbTableIsSubTableOF int not null default 0       -- dbTableID of the cross table this one hangs on; 0: none
);

-- Field groups: one ribbon group / record section each (groups 49, 50, 51 are never shown).
create table dbDCGroup (
    dbDCGroupID int not null primary key,
    dbDCGroupNom nvarchar(100) not null,
    dbDCGroupIDdb int not null                       -- dbDBaseID
);

-- Fields: what the user sees as one item of a record, made of zones.
create table dbField (
    dbFieldID int not null primary key,
    dbFieldDb int not null,                          -- dbDBaseID
    dbFieldDCGroup int not null default 0,           -- dbDCGroupID; 0: not shown
    dbFieldPosition int not null default 0,          -- order in the record
    dbFieldName nvarchar(50) not null,               -- name used by the code ('cote', 'titre', 'encodage'...)
    dbFieldNamePublic nvarchar(100) not null,        -- label
    dbFieldGroup int not null default 0,             -- fields shown together in their section; 0: alone
    dbFieldSpecialField int not null default 0,      -- 1: filled by the program (cote, encodage), not typed
    dbFieldIsDuplicatedByDefault int not null default 0, -- 1: copied when a record is duplicated
    dbFieldSingleField int not null default 1,       -- 1: one value (central table); 0: a list (cross table)
    dbFieldToXml int not null default 0              -- 1: part of the record's exported notice (compared by the fusion)
);

-- Zones: one column each, in the record's table (dbZoneIDdbTable) or in a reference list (dbZoneTableName).
create table dbZone (
    dbZoneID int not null primary key,
    dbZoneIDdbField int not null,                    -- dbFieldID
    dbZoneIDdbTable int not null default 0,          -- dbTableID of the record's table holding the value (or the id of the list row)
    dbZoneOrderIndbField int not null default 0,
    dbZoneName nvarchar(128) not null,               -- real column (of dbZoneTableName if set, else of the record's table)
    dbZoneName2 nvarchar(128) not null default '',   -- second column shown as "name, name2"
    dbZoneLabel nvarchar(100) not null,
    dbZoneTableName nvarchar(128) not null default '', -- reference list holding the values (has <table>Deprecated); '': none
    dbZoneBoolIsEditable int not null default 1,     -- 1: typed (proposals from the list); 0: chosen from the whole list
    dbZoneWithListOnTheFly int not null default 0,   -- 1: proposes the values already typed in the column
    dbZoneNameNaked nvarchar(128) not null default '', -- column searched as is by the plain-text search (other zones); '': none
    dbZoneHasWordsIndex int not null default 0,      -- 1: searched word by word by the plain-text search (checked by default)
    dbZoneBoolIsPlainText int not null default 0,    -- 1: long free text (several lines)
    dbZoneIsCheckBox int not null default 0,         -- 1: -1/0 value shown as a check box
    dbZoneSupZonesInSelect nvarchar(400) not null default '', -- other columns of the list added to its select
    dbZoneOrderInComboBox int not null default 0,    -- rank in the zone selectors of the search; 0: field order
    dbZoneIsExcluded int not null default 0,         -- 1: not used
    dbZoneIsSubZoneOfRefTable nvarchar(128) not null default '', -- the list whose row points to dbZoneTableName ('' none)
    dbZoneCrossName nvarchar(128) not null default '' -- column pointing to the list row; '': <record table>ID<dbZoneTableName>
);

-- Next ids of the central tables (riMaxID + central table name) and of the news.
create table riMax (
    riMaxIDsdDpt int not null default 0,
    riMaxIDsdAdr int not null default 0,
    riMaxIDstGen int not null default 0,
    riMaxIDtoGen int not null default 0,
    riMaxIDacTus int not null default 0
);

-- Statements that the web site copies (written by SQL.DoDIU when sync is on).
create table SyncJournal (
    SyncJournalID int identity primary key,
    SyncJournalStatement nvarchar(max) null,
    SyncJournalLogin nvarchar(50) null,
    SyncJournalDate datetime null
);

------------------------------------------------------------------------------------------------
-- Reference lists (the zones' dbZoneTableName); Deprecated -1: corrected away, no longer proposed
------------------------------------------------------------------------------------------------
create table pgPay (
    pgPayID int identity primary key,
    pgPayNomFr nvarchar(100) null,                   -- lower case ("belgique")
    pgPayPfx nvarchar(10) null,                      -- postal prefix
    pgPayDeprecated int not null default 0
);

create table spNom (
    spNomID int identity primary key,
    spNomNomFamille nvarchar(200) null,
    spNomPrenoms nvarchar(200) null,
    spNomIDpgPay int not null default 0,
    spNomIDWikipedia nvarchar(200) null,
    spNomDeprecated int not null default 0
);

create table sdCle (
    sdCleID int identity primary key,
    sdCleNom nvarchar(200) null,
    sdCleDeprecated int not null default 0
);

create table pdSpr (
    pdSprID int identity primary key,
    pdSprNom nvarchar(100) null,
    pdSprDeprecated int not null default 0
);

create table ppFct (
    ppFctID int identity primary key,
    ppFctNom nvarchar(100) null,
    ppFctDeprecated int not null default 0
);

------------------------------------------------------------------------------------------------
-- Archives (database 2): central table sdDpt, cross tables xdRsp and xdCle
------------------------------------------------------------------------------------------------
create table sdDpt (
    sdDptID int not null primary key,
    sdDptCote nvarchar(100) null,
    sdDptTitre nvarchar(1000) null,
    sdDptSource nvarchar(400) null,
    sdDptIDpdSpr int not null default 0,
    sdDptAuthor int not null default 0,              -- suGenID of the encoder
    sdDptDtCreation datetime null,
    sdDptIDIsadgParent int not null default 0,       -- ISAD(G) parent record; 0: none (a fonds)
    sdDptIsadgLevel nvarchar(20) null                -- Fonds, Sous-fonds, Série, Sous-série, Dossier
);
create index IX_sdDpt_cote on sdDpt(sdDptCote);
create index IX_sdDpt_parent on sdDpt(sdDptIDIsadgParent);

-- Persons responsible for an archive record, with their function, in order.
create table xdRsp (
    xdRspID int identity primary key,
    xdRspIDsdDpt int not null,
    xdRspIDspNom int not null default 0,
    xdRspIDppFct int not null default 0,
    xdRspRang int not null default 0
);
create index IX_xdRsp_sdDpt on xdRsp(xdRspIDsdDpt);

-- Keywords of an archive record: a row of sdCle or of spNom (xdCleRefTable), in order.
create table xdCle (
    xdCleID int identity primary key,
    xdCleIDsdDpt int not null,
    xdCleIDrefTable int not null default 0,
    xdCleRefTable nvarchar(20) not null default 'sdCle',
    xdCleRang int not null default 0
);
create index IX_xdCle_sdDpt on xdCle(xdCleIDsdDpt);

-- Groups of possible duplicates (sdDblConfirmed 0: to regroup, 1: to merge, -1: rejected).
create table sdDbl (
    sdDblID int identity primary key,
    sdDblGroupID int not null,
    sdDlbCote nvarchar(100) not null,
    sdDblConfirmed int not null default 0
);

-- Folders of the fonds tree linked to a cote.
create table Isadg (
    IsadgID int identity primary key,
    IsadgXpath nvarchar(400) null,
    IsadgCote nvarchar(100) null
);
go

-- Ids of an ISAD(G) element (by @id, or by @cote when @id is 0) and of every record below it.
create function dbo.GetAllIsadgDescendants(@cote nvarchar(100), @id int)
returns table
as
return
    with tree(id) as (
        select sdDptID from sdDpt where (@id <> 0 and sdDptID = @id) or (@id = 0 and sdDptCote = @cote)
        union all
        select sdDpt.sdDptID from sdDpt inner join tree on sdDpt.sdDptIDIsadgParent = tree.id
    )
    select id from tree;
go

------------------------------------------------------------------------------------------------
-- Adresses (database 4): central table sdAdr, cross table xaTel
------------------------------------------------------------------------------------------------
create table sdAdr (
    sdAdrID int not null primary key,
    sdAdrPref nvarchar(50) null,
    sdAdrPrenom nvarchar(100) null,
    sdAdrNomFamille nvarchar(100) null,
    sdAdrInstitution nvarchar(200) null,
    sdAdrDepartement nvarchar(200) null,
    sdAdrSuiteDepart nvarchar(200) null,
    sdAdrRueNBte nvarchar(200) null,
    sdAdrCpostVille nvarchar(100) null,
    sdAdrIDpgPay int not null default 0,
    sdAdrEmail nvarchar(200) null
);

create table xaTel (
    xaTelID int identity primary key,
    xaTelIDsdAdr int not null,
    xaTelRang int not null default 0,
    xaTelTexte nvarchar(100) null
);
create index IX_xaTel_sdAdr on xaTel(xaTelIDsdAdr);

------------------------------------------------------------------------------------------------
-- Aspasia (database 10): central table stGen; Aspasia TO (database 11): central table toGen
------------------------------------------------------------------------------------------------
create table stGen (
    stGenID int not null primary key,
    stGenTitre nvarchar(1000) null,
    stGenSaison nvarchar(9) null,                    -- "1998-1999"
    stGenIDCrea int not null default 0               -- -1: a creation; else stGenID of its creation (a reprise)
);

-- Groups of performances that may be one creation and its reprises (crGrpIDstGen: "id,id,...").
create table crGrp (
    crGrpID int identity primary key,
    crGrpLevel int not null default 0,               -- probability in %
    crGrpIDstGen nvarchar(max) not null
);

-- Names of persons in Aspasia; several names may point to one person (stNomIDstPer).
create table stNom (
    stNomID int identity primary key,
    stNomNomFamille nvarchar(200) null,
    stNomPrenom nvarchar(200) null,
    stNomIDstPer int not null default 0
);

create table toGen (
    toGenID int not null primary key,
    toGenTitre nvarchar(1000) null
);

------------------------------------------------------------------------------------------------
-- Newsletter, news, indicatage
------------------------------------------------------------------------------------------------
-- A newsletter without date is the one in preparation.
create table nwLtr (
    nwLtrID int not null primary key,
    nwLtrYear int null,
    nwLtrMonth int null,
    nwLtrDay int null,
    nwLtrEdito nvarchar(max) not null default ''
);

create table acTca (
    acTcaID int identity primary key,
    acTcaNom nvarchar(100) not null
);

create table exPos (
    exposID int identity primary key,
    exposTitre nvarchar(400) not null
);

-- News; ActusIDnwLtrToSend: the newsletter that will carry it (0: none).
create table acTus (
    acTusID int not null primary key,
    acTusTitre nvarchar(400) not null default '',
    acTusBref nvarchar(max) not null default '',
    acTusAnnee int not null default 0,
    acTusMois int not null default 0,
    acTusJour int not null default 0,
    acTusIDacTca int not null default 0,
    acTusIDexpos int not null default 0,
    ActusIDnwLtrSent int not null default 0,
    ActusIDnwLtrToSend int not null default 0
);

-- Outgoing mail register: indComplet "yyyymmdd-nnn/II", recipients and subjects 1 to 6.
create table Indic (
    indComplet nvarchar(50) not null primary key,
    indYear int not null,
    indMonth int not null,
    indDay int not null,
    indnumero int not null,
    indID nvarchar(10) not null,                     -- initials of the author
    inddest1 nvarchar(200) null,
    inddest2 nvarchar(200) null,
    inddest3 nvarchar(200) null,
    inddest4 nvarchar(200) null,
    inddest5 nvarchar(200) null,
    inddest6 nvarchar(200) null,
    indsujet1 nvarchar(400) null,
    indsujet2 nvarchar(400) null,
    indsujet3 nvarchar(400) null,
    indsujet4 nvarchar(400) null,
    indsujet5 nvarchar(400) null,
    indsujet6 nvarchar(400) null
);

-- Digitized files of an archive record: the advanced search's "Avec numérisation" keeps the records having a row here.
create table xdNum (
    xdNumID int identity primary key,
    xdNumIDsdDpt int not null,
    xdNumFichier nvarchar(400) null
);
create index IX_xdNum_sdDpt on xdNum(xdNumIDsdDpt);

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
go

------------------------------------------------------------------------------------------------
-- Seed
------------------------------------------------------------------------------------------------
-- The first user: 39 sees the users administration of the preferences; employee who clocks in.
insert into suGen(suGenID, suGenFirstName, suGenName, suGenInitiales, suGenHoraire, suGenHebdo, suGenDirection, suGenGrp, suGenEncodageLevel, suGenActif)
values (39, 'Admin', 'torriVan', 'TV', 'torrivan', 40, 0, 1, 1, -1);
insert into suQuo(suQuoIDsuGen) values (39);
-- A direction user: "Pointage" opens formPointageAdmin, which lists the employees (39).
insert into suGen(suGenID, suGenFirstName, suGenName, suGenInitiales, suGenHoraire, suGenHebdo, suGenDirection, suGenGrp, suGenEncodageLevel, suGenActif)
values (40, 'Direction', 'torriVan', 'DIR', 'direction', 0, 1, 0, 0, -1);

insert into cgsTyp(cgsTypID, cgsTypTexte, cgsTypImage) values
    (1, N'Congé', 'conge'),
    (2, N'Maladie', 'maladie'),
    (3, N'Fermeture', 'conge'),
    (4, N'Mission', 'mission'),
    (5, N'Autre raison', 'autre_raison'),
    (6, N'Récupération', 'recuperation'),
    (7, N'Formation', 'formation'),
    (10, N'Rectification par le chef de section', 'rectification');

insert into riMax(riMaxIDsdDpt, riMaxIDsdAdr, riMaxIDstGen, riMaxIDtoGen, riMaxIDacTus) values (2, 0, 3, 0, 0);

insert into nwLtr(nwLtrID) values (1);

-- Types and exhibitions of the news (newsletter window).
insert into acTca(acTcaNom) values (N'Acquisition'), (N'Événement');
insert into exPos(exposTitre) values (N'Affiches de théâtre'), (N'Cent ans de scène');

-- Countries of the addresses and persons (pgPayNomFr in lower case).
insert into pgPay(pgPayNomFr, pgPayPfx) values ('belgique', 'B'), ('france', 'F'), ('pays-bas', 'NL');

-- Two archive records that may be one (Doublons: one group to regroup) and three performances that may be
-- one creation and its reprises (Créations: one group); riMax above holds their last ids.
insert into sdDpt(sdDptID, sdDptCote, sdDptTitre) values
    (1, 'AML 0001', N'Programme de La Cerisaie, 1998'),
    (2, 'AML 0002', N'Programme La Cerisaie (1998)');
insert into sdDbl(sdDblGroupID, sdDlbCote, sdDblConfirmed) values (1, 'AML 0001', 0), (1, 'AML 0002', 0);

insert into stGen(stGenID, stGenTitre, stGenSaison) values
    (1, N'La Cerisaie', '1998-1999'),
    (2, N'La Cerisaie', '2001-2002'),
    (3, N'La Cerisaie', '2005-2006');
insert into crGrp(crGrpLevel, crGrpIDstGen) values (80, '1,2,3');

insert into dbDBase(dbDBaseID, dbDBaseNom, dbDBaseInitiale) values
    (2, 'Archives', 'ARC'),
    (4, 'Adresses', 'ADR'),
    (10, 'Aspasia', 'ASP'),
    (11, 'Aspasia TO', 'ATO');

insert into dbTable(dbTableID, dbTableName, dbTableDb, dbTableFinalField) values
    (1, 'sdDpt', 2, 1),
    (2, 'xdRsp', 2, 0),
    (3, 'xdCle', 2, 0),
    (4, 'sdAdr', 4, 1),
    (5, 'xaTel', 4, 0),
    (10, 'stGen', 10, 1),
    (11, 'toGen', 11, 1);

insert into dbDCGroup(dbDCGroupID, dbDCGroupNom, dbDCGroupIDdb) values
    (1, 'Identification', 2),
    (2, 'Description', 2),
    (3, 'Encodage', 2),
    (4, 'Personne', 4),
    (5, N'Coordonnées', 4),
    (10, 'Spectacle', 10),
    (11, N'Œuvre', 11);

insert into dbField(dbFieldID, dbFieldDb, dbFieldDCGroup, dbFieldPosition, dbFieldName, dbFieldNamePublic, dbFieldSpecialField, dbFieldIsDuplicatedByDefault, dbFieldSingleField, dbFieldToXml) values
    (1, 2, 1, 1, 'cote', 'Cote', 1, 0, 1, 1),
    (2, 2, 1, 2, 'titre', 'Titre', 0, 1, 1, 1),
    (3, 2, 1, 3, 'niveau', 'Niveau de description', 0, 1, 1, 1),
    (4, 2, 2, 4, 'responsables', 'Responsables', 0, 1, 0, 1),
    (5, 2, 2, 5, 'cles', N'Mots-clés', 0, 1, 0, 1),
    (6, 2, 2, 6, 'support', 'Support', 0, 1, 1, 1),
    (7, 2, 2, 7, 'source', 'Source', 0, 1, 1, 1),
    (8, 2, 3, 8, 'encodage', 'Encodage', 1, 0, 1, 0),
    (20, 4, 4, 1, 'titre', 'Nom', 0, 1, 1, 1),
    (21, 4, 5, 2, 'adresse', 'Adresse', 0, 1, 1, 1),
    (22, 4, 5, 3, 'email', 'Courriel', 0, 1, 1, 1),
    (23, 4, 5, 4, 'telephones', N'Téléphones', 0, 1, 0, 1),
    (30, 10, 10, 1, 'titre', 'Titre', 0, 1, 1, 1),
    (31, 10, 10, 2, 'saison', 'Saison', 0, 1, 1, 1),
    (40, 11, 11, 1, 'titre', 'Titre', 0, 1, 1, 1);

insert into dbZone(dbZoneID, dbZoneIDdbField, dbZoneIDdbTable, dbZoneOrderIndbField, dbZoneName, dbZoneName2, dbZoneLabel, dbZoneTableName, dbZoneBoolIsEditable, dbZoneWithListOnTheFly, dbZoneHasWordsIndex, dbZoneNameNaked, dbZoneCrossName) values
    (1, 1, 1, 1, 'sdDptCote', '', 'Cote', '', 1, 0, 0, 'sdDptCote', ''),
    (2, 2, 1, 1, 'sdDptTitre', '', 'Titre', '', 1, 0, 1, '', ''),
    (3, 3, 1, 1, 'sdDptIsadgLevel', '', 'Niveau', '', 1, 1, 0, '', ''),
    (4, 4, 2, 1, 'spNomNomFamille', 'spNomPrenoms', 'Nom', 'spNom', 1, 0, 0, '', ''),
    (5, 4, 2, 2, 'ppFctNom', '', 'Fonction', 'ppFct', 0, 0, 0, '', ''),
    (6, 5, 3, 1, 'sdCleNom', '', N'Mot-clé', 'sdCle', 1, 0, 0, '', 'xdCleIDrefTable'),
    (11, 5, 3, 2, 'spNomNomFamille', 'spNomPrenoms', 'Personne', 'spNom', 1, 0, 0, '', 'xdCleIDrefTable'),
    (7, 6, 1, 1, 'pdSprNom', '', 'Support', 'pdSpr', 0, 0, 0, '', ''),
    (8, 7, 1, 1, 'sdDptSource', '', 'Source', '', 1, 1, 0, '', ''),
    (9, 8, 1, 1, 'sdDptAuthor', '', N'Encodé par', '', 1, 0, 0, '', ''),
    (10, 8, 1, 2, 'sdDptDtCreation', '', N'Date de création', '', 1, 0, 0, '', ''),
    (20, 20, 4, 1, 'sdAdrPref', '', N'Civilité', '', 1, 1, 0, '', ''),
    (21, 20, 4, 2, 'sdAdrPrenom', '', N'Prénom', '', 1, 0, 0, '', ''),
    (22, 20, 4, 3, 'sdAdrNomFamille', '', 'Nom', '', 1, 0, 1, '', ''),
    (23, 21, 4, 1, 'sdAdrInstitution', '', 'Institution', '', 1, 1, 0, '', ''),
    (24, 21, 4, 2, 'sdAdrDepartement', '', N'Département', '', 1, 0, 0, '', ''),
    (25, 21, 4, 3, 'sdAdrSuiteDepart', '', N'Suite du département', '', 1, 0, 0, '', ''),
    (26, 21, 4, 4, 'sdAdrRueNBte', '', N'Rue, numéro, boîte', '', 1, 0, 0, '', ''),
    (27, 21, 4, 5, 'sdAdrCpostVille', '', 'Code postal et ville', '', 1, 0, 0, '', ''),
    (28, 21, 4, 6, 'pgPayNomFr', '', 'Pays', 'pgPay', 0, 0, 0, '', ''),
    (29, 22, 4, 1, 'sdAdrEmail', '', 'Courriel', '', 1, 0, 0, '', ''),
    (30, 23, 5, 1, 'xaTelTexte', '', N'Téléphone', '', 1, 0, 0, '', ''),
    (40, 30, 10, 1, 'stGenTitre', '', 'Titre', '', 1, 0, 1, '', ''),
    (41, 31, 10, 1, 'stGenSaison', '', 'Saison', '', 1, 1, 0, '', ''),
    (50, 40, 11, 1, 'toGenTitre', '', 'Titre', '', 1, 0, 1, '', '');
go
