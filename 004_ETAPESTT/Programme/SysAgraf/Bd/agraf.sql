-- The Agraf database: the tables and columns the program's SQL reads and writes. The build makes
-- agraf.mdb (an SQLite file, read through the OLE DB stand-in) from this text.
PRAGMA journal_mode = WAL;

-- UM file import (TraitUM): IMPORT_TMP takes the converted UM file, IMPORT_TMP_TAB_VALIDE the rows
-- that pass the checks, then the validated grid (TABDEF.CSV).
CREATE TABLE IMPORT_TMP (um TEXT, finess TEXT, annee TEXT, periode TEXT, cmd TEXT, modeHospit TEXT, typAutorisation TEXT, datEffet TEXT, realise TEXT);
CREATE TABLE IMPORT_TMP_TAB_VALIDE (um TEXT, finess TEXT, annee TEXT, periode TEXT, cmd TEXT, modeHospit TEXT, typAutorisation TEXT, datEffet TEXT, realise TEXT);
CREATE TABLE sortie_import (um TEXT, finess TEXT, annee TEXT, periode TEXT, cmd TEXT, modeHospit TEXT, typAutorisation TEXT, datEffet TEXT, realise TEXT);
CREATE TABLE IMPORT_TMP_PER (ANNEE TEXT, NUM_FINESS_GEO TEXT, MODE_HOSPIT TEXT, PERIODE TEXT, REALISE TEXT);
CREATE TABLE anneeperiodeAGRAF (annee TEXT, periode TEXT);

-- Units already known: a CRE row whose unit is here becomes MAJ.
CREATE TABLE UNITE (finess TEXT, modeHospit TEXT, um TEXT, annee TEXT, periode TEXT);

-- UM reference: TraitUM writes its rows itself (RenvoiTabRef).
CREATE TABLE UM_REF (um TEXT PRIMARY KEY, libelle TEXT, typAutorisation TEXT);
-- Units offered by the entry form (RenvoiUMPst); nothing in the program writes them: those of the
-- fictitious sample establishment 999000001 (Ref/LISTEFINESS.csv).
CREATE TABLE UM (UM TEXT);
INSERT INTO UM (UM) VALUES ('1001'), ('1002'), ('1003');

-- Authorisation types: those of the UM reference the program writes.
CREATE TABLE REF_TYP_UM (cle TEXT);
INSERT INTO REF_TYP_UM (cle) VALUES ('901000'), ('903000'), ('903200'), ('906100'), ('906200'), ('907100'), ('907200'),
    ('908000'), ('909100'), ('909200'), ('912200'), ('913000'), ('913600'), ('914000'), ('916000'), ('918100'), ('918200'),
    ('918400'), ('918500'), ('919000'), ('919100'), ('919400'), ('920100'), ('920300'), ('921000'), ('921200'), ('922000'),
    ('924100'), ('924200'), ('924400'), ('926000'), ('927000'), ('927200'), ('928000'), ('929000'), ('929200'), ('929400'),
    ('929500'), ('929600'), ('929700'), ('929800'), ('929900'), ('932000'), ('933000'), ('934000'), ('934100'), ('934200'),
    ('971000'), ('980000');
CREATE TABLE REF_DATEFFET (datEffet TEXT, typAutorisation TEXT);

-- Parameters of the entry form and of the final check (UmExhaustif: a unit's mode must be a ValueMode
-- of a MODEHOSP rubrique, its authorisation type one of ValueErreur): one rubrique per authorisation
-- type and mode, each type with the modes VerifModHosp accepts, labelled by their codes.
CREATE TABLE TAB_PARAM (rubrique TEXT, meaning TEXT, value TEXT, MeaningMode TEXT, ValueMode TEXT, LibMode TEXT);
CREATE TABLE TAB_UMHAB_IMPORT_AGRPRI (rubrique TEXT, modeHospit TEXT, typAutorisation TEXT, typErreur TEXT, ValueErreur TEXT);
INSERT INTO TAB_PARAM (rubrique, meaning, value, MeaningMode, ValueMode, LibMode)
    SELECT 'MODEHOSP' || cle || m.column1, 'UM ' || cle, cle, m.column1, m.column1, m.column1
    FROM REF_TYP_UM, (VALUES ('1'), ('3'), ('4'), ('5'), ('J'), ('P')) m;
INSERT INTO TAB_UMHAB_IMPORT_AGRPRI (rubrique, modeHospit, typAutorisation, typErreur, ValueErreur)
    SELECT rubrique, ValueMode, value, value, value FROM TAB_PARAM;

-- The entry grid (RecordingForm) and its view, which adds each unit's authorisation type.
CREATE TABLE GRID_ENERGT (ID INTEGER PRIMARY KEY AUTOINCREMENT, um TEXT, modeHospit TEXT, realise TEXT, datEffet TEXT, datFin TEXT, finess TEXT, finessValide TEXT, cmd TEXT);
CREATE TABLE GRID_ENERGT_MOD (ID INTEGER PRIMARY KEY AUTOINCREMENT, um TEXT, modeHospit TEXT, realise TEXT, datEffet TEXT, datFin TEXT, finess TEXT, finessValide TEXT, cmd TEXT);
CREATE VIEW VUEMAJUM AS
    SELECT G.ID AS ID, G.um AS um, G.finess AS finess, G.modeHospit AS modeHospit, R.typAutorisation AS typAutorisation,
        G.realise AS realise, G.datEffet AS datEffet, G.cmd AS cmd, G.datFin AS datMod
    FROM GRID_ENERGT G LEFT JOIN UM_REF R ON R.um = G.um;

-- Units of the stays file and their copy for the services (named as on SQL Server in the code).
CREATE TABLE tabtempcr (finess TEXT, modeHospit TEXT, annee TEXT, periode TEXT, um TEXT, typAutorisation TEXT);
CREATE TABLE TAB_EFFRUM (finess TEXT, modeHospit TEXT, annee TEXT, periode TEXT, um TEXT, typAutorisation TEXT);
CREATE TABLE [FCT_SERVICES.dbo.LISTERUM] (NUM_FINESS_GEO TEXT, MODE_HOSPIT TEXT, ANNEE_UM TEXT, PERIODE_UM TEXT, CODE_UM TEXT, LIBELLE_UM TEXT);

-- Recap tables, only emptied by the program.
CREATE TABLE RECAP_NONSAISIE_UM (finess TEXT, modeHospit TEXT, um TEXT, annee TEXT, periode TEXT);
CREATE TABLE RECAP_NONSAISIE_UNITE (finess TEXT, modeHospit TEXT, um TEXT, annee TEXT, periode TEXT);
CREATE TABLE RECAP_MODIFIEE_UNITE (finess TEXT, modeHospit TEXT, um TEXT, annee TEXT, periode TEXT);
CREATE TABLE RECAP_MODIFIEE_UNITE_RUPTURES (finess TEXT, modeHospit TEXT, um TEXT, annee TEXT, periode TEXT);
CREATE TABLE RECAP_CREE_UNITE (finess TEXT, modeHospit TEXT, um TEXT, annee TEXT, periode TEXT);
CREATE TABLE RECAP_CREE_UNITE_RUPTURES (finess TEXT, modeHospit TEXT, um TEXT, annee TEXT, periode TEXT);

-- Read by the entry form's final check (RecordingForm).
CREATE TABLE DataSave (dtentree TEXT, nsej_num TEXT, umpst TEXT);
CREATE TABLE RefMedUM (umpst TEXT, umpstLib TEXT, nment TEXT);
CREATE TABLE sejour (umpst TEXT, ntop8 TEXT, nsej_num TEXT, npj_num TEXT);
CREATE TABLE projet_de_soins (dtentree TEXT, npj_num TEXT);
