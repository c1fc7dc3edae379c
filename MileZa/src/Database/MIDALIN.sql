-- The program's database: every table the code uses, and the settings rows it updates but never inserts.
-- Make it with: sqlite3 MIDALIN.sdf < MIDALIN.sql, and name the file in the install key's DBRelativePath.

-- Tracking attempts (non-empty ParentURL) and fingerprint changes (empty ParentURL and ChildURL).
CREATE TABLE TrackOFFEntries (
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
    [TrackOFFEntryDate] DATETIME NOT NULL,
    [ParentURL] NVARCHAR(4000) NULL,
    [ChildURL] NVARCHAR(4000) NULL,
    [IsBlocked] BIT NOT NULL DEFAULT 0,
    [TrackOFFEntryDateLong] NVARCHAR(64) NULL
);

CREATE TABLE FoundJS (
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
    [URL] NVARCHAR(4000) NULL
);

-- The start adds its Category and BrowserFor columns.
CREATE TABLE EllaLioEntries (
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
    [EllaLioEntryDate] DATETIME NULL,
    [ParentURL] NVARCHAR(4000) NULL,
    [ChildURL] NVARCHAR(4000) NULL
);

-- The fingerprint masking state of each browser.
CREATE TABLE UA_Intercept (
    [ID] INTEGER PRIMARY KEY AUTOINCREMENT,
    [UAInterceptStatus] BIT NOT NULL DEFAULT 0,
    [BrowserFor] NVARCHAR(32) NULL
);

-- The settings store (ConfigKeyHelper): one text value per key.
CREATE TABLE AppConfig (
    [ConfigKey] NVARCHAR(64) NOT NULL PRIMARY KEY,
    [ConfigValue] NVARCHAR(4000) NULL
);

INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('Fonts_Path', '\Resources\Fonts');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('FF_PluginPath', '\Resources\Plugins');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('GlobalFGChangesCH', 'false');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('GlobalFGChangesFF', 'false');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('GlobalFGChangesIE', 'false');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('GlobalFGChangesNetFilter', 'true');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('IsFingerprintNotify', 'true');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('IsTrackingNotify', 'true');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('hasSuccessfulExit', 'true');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('TimerStart', '30');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('TimerEnd', '60');
INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES ('UserEmail', '');
