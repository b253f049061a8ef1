CREATE TABLE Category (
    ID INTEGER PRIMARY KEY,
    ParentID INTEGER NOT NULL DEFAULT 0,
    ModuleCode TEXT NOT NULL,
    CatgName TEXT NOT NULL
);
CREATE TABLE Dictionary (
    DictGlobalCode TEXT PRIMARY KEY,
    ModuleFullCode TEXT,
    DictKeyType TEXT,
    DictValueType TEXT,
    DictAliasCode TEXT,
    DictName TEXT,
    IsSystem INTEGER NOT NULL DEFAULT 0,
    StopFlag INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE DictItem (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DictItemGlobalCode TEXT,
    ParentDictItemGlobalCode TEXT,
    DictGlobalCode TEXT NOT NULL,
    ItemKey TEXT,
    IsDefaultItem INTEGER NOT NULL DEFAULT 0,
    StopFlag INTEGER NOT NULL DEFAULT 0,
    IsSystem INTEGER NOT NULL DEFAULT 0,
    DispOrder INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE LangResource (
    LangResDomainID TEXT NOT NULL,
    StringID TEXT NOT NULL,
    LangID INTEGER NOT NULL,
    ResValue TEXT,
    ResDesc TEXT,
    DefaultValue TEXT,
    DefaultDesc TEXT,
    PRIMARY KEY (LangResDomainID, StringID, LangID)
);
