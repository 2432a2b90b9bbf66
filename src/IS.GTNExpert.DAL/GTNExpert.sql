-- Схема базы данных GTNExpert (диалект SQLite) со справочными записями
PRAGMA journal_mode = WAL;

CREATE TABLE Region (Id INTEGER PRIMARY KEY, Name TEXT, Code INTEGER NOT NULL);
CREATE TABLE Country (Id INTEGER PRIMARY KEY, CountryCode INTEGER NOT NULL);
CREATE TABLE ActivityType (Id INTEGER PRIMARY KEY);
CREATE TABLE PhysicalPersonType (Id INTEGER PRIMARY KEY);
CREATE TABLE JuridicalPersonType (Id INTEGER PRIMARY KEY);
CREATE TABLE OperationType (Id INTEGER PRIMARY KEY);
CREATE TABLE SpecialDocumentType (Id INTEGER PRIMARY KEY);
CREATE TABLE SpecialDocumentStateType (Id INTEGER PRIMARY KEY);
CREATE TABLE Subtype (Id INTEGER PRIMARY KEY, Name TEXT,
    SpecialDocumentType_Id INTEGER NOT NULL REFERENCES SpecialDocumentType (Id));
CREATE TABLE Inspector (Id INTEGER PRIMARY KEY, Inspectorate_Id INTEGER NOT NULL);

CREATE TABLE Person (Id INTEGER PRIMARY KEY, Number INTEGER, Version INTEGER, IsActive INTEGER NOT NULL,
    Inn TEXT, Note TEXT, Name TEXT,
    Address_Index TEXT, Address_District TEXT, Address_City TEXT, Address_Street TEXT, Address_Locality TEXT,
    Address_Microdistrict TEXT, Address_Quarter TEXT, Address_House TEXT, Address_Korpus TEXT,
    Address_Building TEXT, Address_Flat TEXT, Address_Region_Id INTEGER, Address_RegionName TEXT,
    Region_Id INTEGER REFERENCES Region (Id),
    Inspectorate_Id INTEGER NOT NULL, CreatedInspectorate_Id INTEGER NOT NULL);
CREATE TABLE PhysicalPerson (Id INTEGER PRIMARY KEY REFERENCES Person (Id) ON DELETE CASCADE,
    Surname TEXT, Firstname TEXT, Middlename TEXT, BirthDate TEXT NOT NULL, Birthplace TEXT, Sex INTEGER NOT NULL,
    ActivityType_Id INTEGER REFERENCES ActivityType (Id),
    PhysicalPersonType_Id INTEGER REFERENCES PhysicalPersonType (Id),
    Citizenship_Id INTEGER REFERENCES Country (Id));
CREATE TABLE JuridicalPerson (Id INTEGER PRIMARY KEY REFERENCES Person (Id) ON DELETE CASCADE,
    Ogrn TEXT, Kpp TEXT,
    ActivityType_Id INTEGER REFERENCES ActivityType (Id),
    JuridicalPersonType_Id INTEGER REFERENCES JuridicalPersonType (Id));

CREATE TABLE Operation (Id INTEGER PRIMARY KEY, OperationDate TEXT NOT NULL,
    OperationType_Id INTEGER NOT NULL REFERENCES OperationType (Id),
    Inspector_Id INTEGER NOT NULL REFERENCES Inspector (Id),
    Person_Id INTEGER NOT NULL REFERENCES Person (Id));
CREATE TABLE Taxi (Id INTEGER PRIMARY KEY REFERENCES Operation (Id) ON DELETE CASCADE,
    GRZ TEXT, EndDateCertificate TEXT, CancellationDate TEXT);
CREATE TABLE PaidAction (Id INTEGER PRIMARY KEY,
    Operation_Id INTEGER NOT NULL REFERENCES Operation (Id) ON DELETE CASCADE,
    PaymentDocument_Id INTEGER, Charge_Id INTEGER);

CREATE TABLE RegionReceiptInvoiceWaybill (Id INTEGER PRIMARY KEY);
CREATE TABLE InspectorateReceiptInvoiceWaybill (Id INTEGER PRIMARY KEY);
CREATE TABLE SpecialDocumentBlock (Id INTEGER PRIMARY KEY, Serie TEXT,
    Subtype_Id INTEGER NOT NULL REFERENCES Subtype (Id),
    StartNumber INTEGER NOT NULL, EndNumber INTEGER NOT NULL, Price NUMERIC NOT NULL, IsCreatedInInspectorate INTEGER NOT NULL,
    RegionReceiptInvoiceWaybill_Id INTEGER NOT NULL REFERENCES RegionReceiptInvoiceWaybill (Id) ON DELETE CASCADE);
CREATE TABLE InspectorateSpecialDocumentBlock (Id INTEGER PRIMARY KEY,
    StartNumber INTEGER NOT NULL, EndNumber INTEGER NOT NULL,
    SpecialDocumentBlock_Id INTEGER NOT NULL REFERENCES SpecialDocumentBlock (Id),
    InspectorateReceiptInvoiceWaybill_Id INTEGER NOT NULL REFERENCES InspectorateReceiptInvoiceWaybill (Id) ON DELETE CASCADE);
CREATE TABLE SpecialDocument (Id INTEGER PRIMARY KEY, Number INTEGER NOT NULL, Note TEXT, IsActive INTEGER NOT NULL,
    SpecialDocumentBlock_Id INTEGER NOT NULL REFERENCES SpecialDocumentBlock (Id) ON DELETE CASCADE);
CREATE TABLE SpecialDocumentState (Id INTEGER PRIMARY KEY, Date TEXT NOT NULL, Note TEXT,
    SpecialDocument_Id INTEGER NOT NULL REFERENCES SpecialDocument (Id) ON DELETE CASCADE,
    SpecialDocumentStateType_Id INTEGER NOT NULL REFERENCES SpecialDocumentStateType (Id),
    Inspector_Id INTEGER REFERENCES Inspector (Id));
CREATE TABLE OperationSpecialDocument (Id INTEGER PRIMARY KEY,
    Operation_Id INTEGER NOT NULL REFERENCES Operation (Id) ON DELETE CASCADE,
    SpecialDocument_Id INTEGER REFERENCES SpecialDocument (Id),
    SpecialDocumentType_Id INTEGER REFERENCES SpecialDocumentType (Id));

-- Реестр разрешений такси: бланк - документ операции типа "Разрешение такси" (2)
CREATE VIEW vwTaxi AS
SELECT t.Id, p.Number AS PersonNumber, o.OperationDate AS StartDate, o.OperationDate AS DateIncludeInRegister,
    t.EndDateCertificate, t.CancellationDate, b.Serie AS ResolutionSerie, d.Number AS ResolutionNumber, t.GRZ
FROM Taxi t
    JOIN Operation o ON o.Id = t.Id
    LEFT JOIN Person p ON p.Id = o.Person_Id
    LEFT JOIN OperationSpecialDocument osd ON osd.Operation_Id = t.Id AND osd.SpecialDocumentType_Id = 2
    LEFT JOIN SpecialDocument d ON d.Id = osd.SpecialDocument_Id
    LEFT JOIN SpecialDocumentBlock b ON b.Id = d.SpecialDocumentBlock_Id;

INSERT INTO Region (Id, Name, Code) VALUES (1, 'Мурманская область', 51), (2, 'Московская область', 50);
INSERT INTO Country (Id, CountryCode) VALUES (1, 643);
INSERT INTO ActivityType (Id) VALUES (1);
INSERT INTO PhysicalPersonType (Id) VALUES (1), (2);
INSERT INTO JuridicalPersonType (Id) VALUES (1);
INSERT INTO OperationType (Id) VALUES (1);
INSERT INTO SpecialDocumentType (Id) VALUES (1), (2);
INSERT INTO Subtype (Id, Name, SpecialDocumentType_Id) VALUES (1, 'Талон техосмотра', 1), (2, 'Разрешение такси', 2);
INSERT INTO SpecialDocumentStateType (Id) VALUES (2), (4);
INSERT INTO Inspector (Id, Inspectorate_Id) VALUES (1, 1);
