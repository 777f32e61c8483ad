-- The clinic's database. Run by the first connection of a process; every statement leaves an
-- existing table and its rows as they are.
CREATE TABLE IF NOT EXISTS tblCustomer (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldName TEXT, fldAddress TEXT, fldPhone TEXT, fldEmail TEXT, fldExtra TEXT, fldOffline INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS tblAnimal (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblCustomerfldId INTEGER NOT NULL DEFAULT 0, fldName TEXT, fldRace TEXT, fldType TEXT, fldEkstra TEXT, fldBirthDate TEXT, fldAnimalId TEXT);
CREATE TABLE IF NOT EXISTS tblAppointments (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblCustomerfldId INTEGER NOT NULL DEFAULT 0, fldText TEXT, fldDate TEXT, fldTime TEXT, fldRowNumber INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS tblAppointments_AnimalReferences (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblAnimalfldId INTEGER NOT NULL DEFAULT 0, tblAppointmentsfldId INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS tblJournal (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblAnimalfldId INTEGER NOT NULL DEFAULT 0, fldDate TEXT, fldTekst TEXT);
-- Amounts are NUMERIC so that comparisons and sorting on them are numeric.
CREATE TABLE IF NOT EXISTS tblFaktura (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblCustomerfldId INTEGER NOT NULL DEFAULT 0, tblPaymentfldId INTEGER NOT NULL DEFAULT 0, fldFakturanr TEXT, fldDate TEXT, fldPrice NUMERIC NOT NULL DEFAULT 0, fldRestBetaling NUMERIC NOT NULL DEFAULT 0, fldChecked INTEGER NOT NULL DEFAULT 0, fldFile TEXT, fakturaType TEXT);
CREATE TABLE IF NOT EXISTS tblPayment (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldPayment TEXT);
CREATE TABLE IF NOT EXISTS tblBetaling (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblFakturaid INTEGER NOT NULL DEFAULT 0, fldBeloeb NUMERIC NOT NULL DEFAULT 0, fldPayment INTEGER NOT NULL DEFAULT 0, fldDate TEXT, fldRestBeloeb NUMERIC NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS tblTemplate (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldTemplateName TEXT, fldTemplateType INTEGER NOT NULL DEFAULT 0, fldTemplateCount INTEGER NOT NULL DEFAULT 0, fldTemplateDate TEXT);
CREATE TABLE IF NOT EXISTS tblTemplateItem (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblTemplateId INTEGER NOT NULL DEFAULT 0, fldItemName TEXT, fldItemAntal TEXT, fldItemType TEXT, fldItemPris TEXT, fldItemYdelse TEXT);
CREATE TABLE IF NOT EXISTS tblJournalTemplateItem (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblTemplateId INTEGER NOT NULL DEFAULT 0, fldText TEXT);
CREATE TABLE IF NOT EXISTS TblTemplateRecept (fldId INTEGER PRIMARY KEY AUTOINCREMENT, tblTemplateid INTEGER NOT NULL DEFAULT 0, fldRecept TEXT, fldDosis TEXT, fldVarighed TEXT, fldFor TEXT);
CREATE TABLE IF NOT EXISTS tblSettings (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldEmailAdresse TEXT, fldEmailPassword TEXT, fldSmtp TEXT, fldSmtpPort TEXT, fldArkivPwd TEXT, fldFakturaTekst TEXT);
CREATE TABLE IF NOT EXISTS tblSmsSettings (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldVaccinationText TEXT, fldSmsText TEXT, fldAutoSendReminders INTEGER NOT NULL DEFAULT 0, fldAutoSendVaccination INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS tblMassSms (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldCustomerId INTEGER NOT NULL DEFAULT 0, fldPhone TEXT, fldMessage TEXT, fldDateTime TEXT, fldSent INTEGER NOT NULL DEFAULT 0);
-- Rows of the two SMS tables are written by the SMS gateway outside this program.
CREATE TABLE IF NOT EXISTS tblSMSBesked (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldCustomerid INTEGER NOT NULL DEFAULT 0, fldtlf TEXT, fldBesked TEXT, fldDate TEXT);
CREATE TABLE IF NOT EXISTS tblSMSBeskedSent (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldCustomerid INTEGER NOT NULL DEFAULT 0, fldtlf TEXT, fldBesked TEXT, fldDate TEXT);
CREATE TABLE IF NOT EXISTS tblApotek (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldApotek TEXT);
CREATE TABLE IF NOT EXISTS tblAutocomplete (fldId INTEGER PRIMARY KEY AUTOINCREMENT, fldText TEXT, fldType INTEGER NOT NULL DEFAULT 0);

-- Seeds. "Ikke Betalt" stays last: RedList stores a payment type as its index among the others
-- plus one. Every caller reads settings row 2 and SMS settings row 1. The archive password
-- starts as the hash of the empty password.
INSERT OR IGNORE INTO tblPayment (fldId, fldPayment) VALUES (1, 'Kontant'), (2, 'Dankort'), (3, 'MobilePay'), (4, 'Ikke Betalt');
INSERT OR IGNORE INTO tblSettings (fldId, fldEmailAdresse, fldEmailPassword, fldSmtp, fldSmtpPort, fldArkivPwd, fldFakturaTekst) VALUES (2, '', '', '', '', 'ddHWQWo+Hkpvqub91Wjhyo9tfYkkOcA1jSPF4wInH8U=', '');
INSERT OR IGNORE INTO tblSmsSettings (fldId, fldVaccinationText, fldSmsText) VALUES (1, '', '');
