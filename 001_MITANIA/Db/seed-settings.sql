-- Settings reference rows: the languages (English the default), as LanguageModel.getdefaultlanguage adds them to an empty table.
INSERT INTO LanguageMaster (Ldefault, Language) VALUES ('True', 'English'), ('False', 'French');
